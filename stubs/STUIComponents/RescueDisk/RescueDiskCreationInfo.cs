// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUIComponents.RescueDisk
{
    public class RescueDiskCreationInfo
    {
        public RescueDiskCreationInfo() { }
        public object ComponentID { get; set; }
        public DateTime Date { get; set; }
        public string ErrorMessage { get; set; }
        public bool Success { get; set; }
    }
}
