// Working replacement for the product's STUICore library, which is not available (STUICore.Core): written from what the program calls.
namespace STUICore.Core
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A cloud (online backup) account as the account manager reads it
    /// </summary>
    public class OLAccount
    {
        public UserStatusEnum StatusFlags;

        public OLAccount()
        {
            this.BackupHistory = new List<DateTime>();
        }

        public object ServerURL { get; set; }

        public string Login { get; set; }

        public string PassWord { get; set; }

        public string MemberAuth { get; set; }

        public string CurrentMachineAuth { get; set; }

        public string PurchaseId { get; set; }

        public string SubscriptionId { get; set; }

        public DateTime expireTime { get; set; }

        public bool AccountIsMigrated { get; set; }

        /// <summary>
        /// Storage of the account and storage used, in bytes
        /// </summary>
        public long StorageSize { get; set; }

        public long StorageUsed { get; set; }

        /// <summary>
        /// Dates of the account's online backups
        /// </summary>
        public List<DateTime> BackupHistory { get; set; }
    }
}
