// Stand-in for the backup engine's quota check: the recovery points of the catalogue may take the quota's
// share (StQuotaManagement) of the system-backup drive. The next point is expected
// to be as large as the last one. Sizes are reported in MB.
using System;
using STUICore.Backup.SystemBackup;
using STUIViews;
using WCFComm;

namespace STUIComponents.Quotas
{
    public class QuotasHandler
    {
        public QuotasHandler()
        {
        }

        public Action<ReservedSpaceEnum, int, int, int> CheckQuotasDone { get; set; }

        public void CheckQuotasForLocalRecoveryPoints(BkpDrvInfo drive)
        {
            var reserved = (int)(drive.TotalSpace * StQuotaManagement.LoadStQuotaInfos().AvailableSize / 100);
            var used = (int)(STImageManagement.GetChainSize(drive.FullPathRepoLocation) / (1024 * 1024));
            var needed = (int)(STImageManagement.GetLastPointSize(drive.FullPathRepoLocation) / (1024 * 1024));
            var available = Math.Max(0, reserved - used);
            ReservedSpaceEnum answer;
            if (reserved <= 0)
            {
                answer = ReservedSpaceEnum.NoReserveComputedForValue;
            }
            else if (available == 0 || available < needed || needed > drive.FreeSpace)
            {
                answer = ReservedSpaceEnum.NoReserveAvailable;
            }
            else
            {
                answer = ReservedSpaceEnum.EnoughSpace;
            }

            this.CheckQuotasDone(answer, used, reserved, available);
        }
    }
}
