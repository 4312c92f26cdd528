// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.RecoveryMedia.OsMedia
{
    public static class OsMediaManagement
    {
        public static void DeleteOsMediaFolder() { }
        public static bool OsMediaAvailable(bool a0) { throw new NotImplementedException(); }
        public static void OsMediaUpdate() { }
    }
}
