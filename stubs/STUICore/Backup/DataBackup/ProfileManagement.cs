// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Backup.DataBackup
{
    public static class ProfileManagement
    {
        public static string GetProfilesFolderPath() { throw new NotImplementedException(); }
        public static ProfileInfo LoadProfileInfo() { throw new NotImplementedException(); }
        public static bool SaveProfileInfo(ProfileInfo a0) { throw new NotImplementedException(); }
        public static void UpdatePulseInformation() { }
        public static string DestinationFolderName { get; set; }
        public static bool UpdatePulseInProgress { get; set; }
    }
}
