// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUIComponents.RecoveryMedia
{
    public enum ArchiverMode
    {
        All,
        ArchiverModeRead,
        ArchiverModeWrite,
        Archiving,
        Bur,
        Delete,
        Large,
        MODE_ODM,
        REMOTE_RECOVERY_MEDIA,
        Usb,
        WinRE,
    }
}
