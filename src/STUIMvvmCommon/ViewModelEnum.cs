// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using DsProtectionIndex;
using STUIViews;

using ViewBase = STUIMvvmCommon.View.ViewBase;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using CancelEventArgs = STUIComponents.SelectiveRecovery.CancelEventArgs;

namespace STUIMvvmCommon
{
    public enum ViewModelEnum
    {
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
