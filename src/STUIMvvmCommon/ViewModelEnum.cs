/*
 * Keys that the view-model factory takes to choose which view model to build. App passes
 * mainWindow, or one of the three CreateProcess values for a scheduled backup.
 */
namespace STUIMvvmCommon
{
    /// <summary>
    /// The screens the view-model factory can make.
    /// </summary>
    public enum ViewModelEnum
    {
        /// <summary>
        /// Values follow declaration order from 0, so inserting a member renumbers all the members
        /// after it.
        /// </summary>
        ActivityLogViewModel,
        AvailableQuantumVersionViewModel,
        BackupMain,
        BackupSystemHome,
        CloudBackupMain,
        CloudCreateProcess,
        CloudFrequency,
        DataCreateProcess,
        DataFrequency,
        DataMain,
        DataRestore,
        DriveTypeSelectionViewModel,
        Exclusions,
        Home,
        HomeDiskMaster,
        NotificationMain,
        OpenFileCloudHome,
        ProtectionIndex,
        RescueDiskMain,
        Restore,
        SystemCreateProcess,
        SystemFrequency,
        SystemMain,
        USBRestoreMainViewModel,
        USBRestoreSummaryViewModel,
        UpgradeMainViewModel,
        mainWindow,
    }
}
