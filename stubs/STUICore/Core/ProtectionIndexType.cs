// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Core
{
    public enum ProtectionIndexType
    {
        Adr,
        Cdp,
        CloudActivation,
        FsbLocation,
        FsbSchedule,
        OsMedia,
        RescueDisk,
        Rmc,
        Upgrade,
    }
}
