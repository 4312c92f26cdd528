// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.RecoveryMedia.Adr
{
    public static class AdrArchiveCountManagement
    {
        public static object DeleteAdrContent() { throw new NotImplementedException(); }
        public static void DeleteHandledDescFolders() { }
        public static AdrArchivingInfos GetAdrArchivingInfos() { throw new NotImplementedException(); }
        public static List<object> GetAdrArchivingInfos2Burn() { throw new NotImplementedException(); }
        public static void IncrementAdrArchivingCount(DateTime a0) { }
        public static void InitFile() { }
        public static void ScanForAppsDrivers() { }
    }
}
