// Working replacement for the product's STUICore library, which is not available (STUICore.Core): written from what the program calls.
namespace STUICore.Core
{
    using System;

    /// <summary>
    /// Storage state of a cloud account: how full it is, whether it may still back up
    /// </summary>
    public class OnlineDataStorageInfo
    {
        private long storageSize;

        private long storageUsed;

        private DateTime expireTime;

        private UserStatusEnum statusFlags;

        public int PercentageStorageUsed
        {
            get { return this.storageSize <= 0 ? 100 : (int)Math.Min(100, this.storageUsed * 100 / this.storageSize); }
        }

        public ulong UserStorageAvailabeSpace
        {
            get { return (ulong)Math.Max(0, this.storageSize - this.storageUsed); }
        }

        public static OnlineDataStorageInfo CopyTo(OLAccount account)
        {
            var info = new OnlineDataStorageInfo();
            if (account != null)
            {
                info.storageSize = account.StorageSize;
                info.storageUsed = account.StorageUsed;
                info.expireTime = account.expireTime;
                info.statusFlags = account.StatusFlags;
            }

            return info;
        }

        public bool IsNotExpired()
        {
            return this.expireTime > DateTime.Now;
        }

        public bool CanBackup()
        {
            return this.UserStorageAvailabeSpace > 0 && (this.statusFlags & UserStatusEnum.OL_US_MY_DATA_IS_FILLED_UP) == 0;
        }
    }
}
