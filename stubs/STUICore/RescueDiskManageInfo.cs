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
