// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUIComponents.DataBackup
{
    public enum ErrorCode
    {
        BackupCanceled,
        Error,
        NotEnoughSpace,
        Success,
        TargetMissing,
    }
}
