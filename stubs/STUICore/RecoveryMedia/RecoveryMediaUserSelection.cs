// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.RecoveryMedia
{
    public class RecoveryMediaUserSelection
    {
        public RecoveryMediaUserSelection() { }
        public bool IsUsb { get; set; }
        public RmcDrvInfo SelectedDrive { get; set; }
    }
}
