// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUICore.Backup.Common;

namespace STUICore.Backup.Cloud
{
    public static class CloudSchedulerManagement
    {
        public static SchedulerInfo LoadSchedulerInfo() { throw new NotImplementedException(); }
    }
}
