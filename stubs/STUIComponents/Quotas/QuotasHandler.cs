// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUICore.Backup.SystemBackup;
using WCFComm;

namespace STUIComponents.Quotas
{
    public class QuotasHandler
    {
        public QuotasHandler() { }
        public void CheckQuotasForLocalRecoveryPoints(BkpDrvInfo a0) { }
        public Action<ReservedSpaceEnum, int, int, int> CheckQuotasDone { get; set; }
    }
}
