// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Core
{
    public class OnlineDataStorageInfo
    {
        public bool CanBackup() { throw new NotImplementedException(); }
        public bool IsNotExpired() { throw new NotImplementedException(); }
        public int PercentageStorageUsed { get; set; }
        public ulong UserStorageAvailabeSpace { get; set; }
        public static OnlineDataStorageInfo CopyTo(OLAccount a0) { throw new NotImplementedException(); }
    }
}
