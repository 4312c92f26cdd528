// Working replacement for the product's STUICore library, which is not available (STUICore): written from what the program calls.
using System;

namespace STUICore
{
    public class RescueDiskManageInfo
    {
        public object ComponentID { get; set; }

        public ComputerInfo ComputerInfo { get; set; }

        public DateTime Date { get; set; }

        public string ErrorMessage { get; set; }

        public bool Success { get; set; }
    }
}
