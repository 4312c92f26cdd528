// Working replacement for the product's STUICore library, which is not available (STUICore.Core): written from what the program calls.
namespace STUICore.Core
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The online backups of an account, newest first
    /// </summary>
    public class CollectionOnlineBackupHistory : List<DateTime>
    {
        public static CollectionOnlineBackupHistory CopyTo(OLAccount account)
        {
            var history = new CollectionOnlineBackupHistory();
            if (account != null && account.BackupHistory != null)
            {
                history.AddRange(account.BackupHistory.OrderByDescending(d => d));
            }

            return history;
        }
    }
}
