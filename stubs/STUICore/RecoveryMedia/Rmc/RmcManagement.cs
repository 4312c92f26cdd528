// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.RecoveryMedia.Rmc
{
    public static class RmcManagement
    {
        public static bool CanCreateRmc() { throw new NotImplementedException(); }
        public static void CreateRmcFlags() { }
        public static object LimitCount() { throw new NotImplementedException(); }
    }
}
