// Working replacement for the product's STUIViews library, which is not available (STUIViews): written from what the program calls.
using System;
using STUICore.ActivityLog;

namespace STUIViews
{
    /// <summary>
    /// An entry of the activity log: which part of the program did something, when, and whether it succeeded.
    /// The records of each kind of work derive from it.
    /// </summary>
    public class LogInfo
    {
        public Component ComponentID { get; set; }

        public DateTime Date { get; set; }

        public string ErrorMessage { get; set; }

        public bool Success { get; set; }
    }
}
