// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Backup.Common
{
    public enum ScheduleType
    {
        AtEvery2Weeks,
        Daily,
        Monthly,
        None,
        OneTime,
        Weekly,
        monthly,
        none,
        weekly,
    }
}
