// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Core
{
    public class CollectionOnlineBackupHistory
    {
        public static CollectionOnlineBackupHistory CopyTo(OLAccount a0) { throw new NotImplementedException(); }
    }
}
