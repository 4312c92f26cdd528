// Working replacement for the product's STUICore library, which is not available (STUICore.Backup.Cloud): the schedule of the cloud backup: kept with the cloud profile (CloudProfileManagement).
namespace STUICore.Backup.Cloud
{
    using STUICore.Backup.Common;

    public static class CloudSchedulerManagement
    {
        public static SchedulerInfo LoadSchedulerInfo()
        {
            return CloudProfileManagement.LoadProfileInfo().SchedulerInfo;
        }
    }
}
