// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUIComponents.SystemBackup
{
    public enum ErrorCode
    {
        AlreadyExist,
        BackupCanceled,
        DiskFull,
        Error,
        InvalidPath,
        NotEnoughSpace,
        Success,
        TargetMissing,
    }
}
