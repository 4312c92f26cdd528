// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;

namespace STUICore.Backup.Cloud
{
    public static class CloudProfileManagement
    {
        public static bool CloudAccountFlagExist() { throw new NotImplementedException(); }
        public static string ConvertToUnsecureString(SecureString a0) { throw new NotImplementedException(); }
        public static void CreateCMID() { }
        public static void CreateCloudAccountFlag() { }
        public static bool FileProfileIsPresent() { throw new NotImplementedException(); }
        public static string GetProfilesFolderPath() { throw new NotImplementedException(); }
        public static bool InitContext() { throw new NotImplementedException(); }
        public static bool IsLicenceIsMigrated() { throw new NotImplementedException(); }
        public static void LaunchCheckCloudInfo() { }
        public static void LaunchUpdateFileAttribute(List<FileSystemInfo> a0) { }
        public static void LoadCloudInformation() { }
        public static CloudProfileInfo LoadProfileInfo() { throw new NotImplementedException(); }
        public static bool SaveProfileInfo(CloudProfileInfo a0) { throw new NotImplementedException(); }
        public static void UpdateProfileInfo(CloudProfileInfo a0) { }
        public static void UpdatePulseBackupInformation() { }
        public static void UpdatePulseCDPInformation() { }
        public static bool UpdateFileWorkingProcess { get; set; }
        public static bool UpdatePulseCloudDataBackupInProgress { get; set; }
    }
}
