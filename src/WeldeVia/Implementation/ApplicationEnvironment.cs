using STUICore.Backup.SystemBackup;
using STUICore.Core;
using WeldeVia.Implementation.Restore.Adr;
using WeldeVia.Implementation.Restore.Data;
using System.Windows;
using STUICore.Restore.Common;
using STUICore.RecoveryMedia;

namespace WeldeVia.Implementation
{
    /// <summary>
    /// Singleton holding the user's current rescue disk, backup, recovery media and restore
    /// selections, plus shared status flags.
    /// </summary>
    public sealed class ApplicationEnvironment
    {
        /// <summary>
        /// Object that we want to return
        /// </summary>
        private static ApplicationEnvironment applicationEnvironment;

        /// <summary>
        /// Avoid instantiation
        /// </summary>
        private ApplicationEnvironment()
        {

        }

        /// <summary>
        /// Rescue Disk user selection
        /// </summary>
        public STUICore.Core.RescueDiskUserSelection RescueDiskUserSelection { get; private set; }

        /// <summary>
        /// System backup user selection
        /// </summary>
        public SystemBackupUserSelection SystemBackupUserSelection { get; private set; }

        /// <summary>
        /// Recovery Media user selection
        /// </summary>
        public RecoveryMediaUserSelection RecoveryMediaUserSelection { get; private set; }
        
        /// <summary>
        /// Application driver restore selection
        /// </summary>
        public AppDrvRestoreUserSelection AppDrvRestoreUserSelection { get; private set; }

        /// <summary>
        /// Which drive has been selected for restore or backup
        /// </summary>
        public BkpDrvInfo FsbLocation { get; set; }

        /// <summary>
        /// Is the location of the full string backup device is missing
        /// </summary>
        public bool IsFsbLocationMissing { get { return (FsbLocation == null); } }

        /// <summary>
        /// Is another operation running which include restore, backup or rescue disk
        /// </summary>
        public bool IsSomeProcessRunning { get; set; }

        /// <summary>
        /// Is a backup scheduled
        /// </summary>
        public bool IsBackupScheduled { get; set; }

        /// <summary>
        /// Is the Kinetic web site running
        /// </summary>
        public bool IsKineticWebSiteRunning { get; set; }

        /// <summary>
        /// Is the instance running OS upgrade process
        /// </summary>
        public bool IsOSUpgradeProcess { get { return Win81IsOSUpgradeProcess; } }

        /// <summary>
        /// Is the OS upgrade from 8.1 to 10
        /// </summary>
        public bool Win81IsOSUpgradeProcess
        {
            get
            {
                // Only a stored "1", with surrounding whitespace ignored, counts as true. A
                // missing, empty or any other value reads as false.
                var isOsUpgradeProcess = RegistryHelper.ReadInRegistryDataSafe("Win81Upgrade");

                return ((!string.IsNullOrEmpty(isOsUpgradeProcess)) && (string.Compare(isOsUpgradeProcess.Trim(), "1",
                System.StringComparison.InvariantCultureIgnoreCase) == 0));
            }
            set
            {
                // Writes DWORD 1 for true and 2 for false, so false is stored explicitly and still
                // reads back as false.
                RegistryHelper.WriteDWORDInRegistryDataSafe("Win81Upgrade", (value == true ? 1UL : 2UL));
            }
        }

        /// <summary>
        /// Gets or sets a value specifying which OS we are restoring
        /// </summary>
        public RestoreProfile RestoreProfile { get; set; }
        
        /// <summary>
        /// Get the singleton
        /// </summary>
        public static ApplicationEnvironment GetInstance()
        {
            // Created and initialized on the first call. Later calls return that same instance.
            if (applicationEnvironment == null)
            {
                applicationEnvironment = new ApplicationEnvironment();
                applicationEnvironment.Initialize();
            }

            return applicationEnvironment;
        }

        /// <summary>
        /// Initialize the object
        /// </summary>
        private void Initialize()
        {
            // Each selection starts as a new default object. The private setters mean callers keep
            // working on these same instances.
            RescueDiskUserSelection = new STUICore.Core.RescueDiskUserSelection();
            SystemBackupUserSelection = new SystemBackupUserSelection();
            RecoveryMediaUserSelection = new RecoveryMediaUserSelection();
            AppDrvRestoreUserSelection = new AppDrvRestoreUserSelection();
        }

    }
}
