// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUICore.RecoveryMedia;
using STUIViews;

namespace STUIComponents.RecoveryMedia
{
    public class RecoveryMediaInfo : LogInfo
    {
        public RecoveryMediaInfo() { }
        public object ComponentID { get; set; }
        public DateTime Date { get; set; }
        public string ErrorMessage { get; set; }
        public bool IsUSB { get; set; }
        public MediaType MediaType { get; set; }
        public int NbMedia { get; set; }
        public bool Success { get; set; }
    }
}
