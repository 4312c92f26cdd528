// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Core
{
    public class SystemEnvironment
    {
        public void BackupRpFiles() { }
        public string GetImageLstPath() { throw new NotImplementedException(); }
        public void StartDeviceDetection() { }
        public void StopDeviceDetection() { }
        public PartitionInfo EspPartition { get; set; }
        public bool GoodSystemEnvironment { get; set; }
        public PartitionInfo RecoveryImagePartition { get; set; }
        public PartitionInfo RecoveryPartition { get; set; }
        public SystemDeviceHelper SystemDeviceHelper { get; set; }
        public static SystemEnvironment GetInstance() { throw new NotImplementedException(); }
    }
}
