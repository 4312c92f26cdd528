using System;
using STUICore.ActivityLog;

namespace STUIComponents.RescueDisk
{
    /// Activity-log record of a rescue-disk creation.
    public class RescueDiskCreationInfo
    {
        public RescueDiskCreationInfo()
        {
        }

        public Component ComponentID { get; set; }

        public DateTime Date { get; set; }

        public string ErrorMessage { get; set; }

        public bool Success { get; set; }
    }
}
