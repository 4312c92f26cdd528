// The schedule of the cloud backup: kept with the cloud profile (CloudProfileManagement).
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
