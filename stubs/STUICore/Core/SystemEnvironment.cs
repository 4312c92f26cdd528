// Stand-in for the machine's recovery environment: its partitions come from app settings
// ("RecoveryPartitionFolder", "RecoveryImagePartitionFolder", "EspPartitionFolder": a folder plays the partition),
// its drives and device notifications from SystemDeviceHelper, the image list is kept in the data folder.
namespace STUICore.Core
{
    using System.IO;

    public class SystemEnvironment
    {
        private static readonly object Sync = new object();

        private static SystemEnvironment instance;

        private SystemEnvironment()
        {
            this.RecoveryPartition = new PartitionInfo("RecoveryPartitionFolder");
            this.RecoveryImagePartition = new PartitionInfo("RecoveryImagePartitionFolder");
            this.EspPartition = new PartitionInfo("EspPartitionFolder");
            STUIComponents.FactorySetup.FactorySetupHandler.FinalizeEnvironment();
        }

        public PartitionInfo RecoveryPartition { get; private set; }

        public PartitionInfo RecoveryImagePartition { get; private set; }

        public PartitionInfo EspPartition { get; private set; }

        /// <summary>
        /// The recovery environment is there when the recovery partition is
        /// </summary>
        public bool GoodSystemEnvironment
        {
            get { return this.RecoveryPartition.IsAvailable; }
        }

        public SystemDeviceHelper SystemDeviceHelper
        {
            get { return SystemDeviceHelper.GetInstance(); }
        }

        public static SystemEnvironment GetInstance()
        {
            lock (Sync)
            {
                return instance ?? (instance = new SystemEnvironment());
            }
        }

        public void StartDeviceDetection()
        {
            this.SystemDeviceHelper.Start();
        }

        public void StopDeviceDetection()
        {
            this.SystemDeviceHelper.Stop();
        }

        /// <summary>
        /// The list of the recovery images
        /// </summary>
        public string GetImageLstPath()
        {
            return DataFolder.Combine("Images.lst");
        }

        /// <summary>
        /// Keeps a copy of the image list (restored by the archive process)
        /// </summary>
        public void BackupRpFiles()
        {
            var path = this.GetImageLstPath();
            if (File.Exists(path))
            {
                File.Copy(path, path + ".copy", true);
            }
        }
    }
}
