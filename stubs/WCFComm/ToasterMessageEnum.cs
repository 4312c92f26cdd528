// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shell;
using DsProtectionIndex;
using DsProtectionIndex.Core;
using DsProtectionIndex.ProtectionIndexItems;
using MSHTML;
using Microsoft.WindowsAPICodePack.Shell;
using Proxies;
using STCDPIndexManagement;
using STCommonData.BackupManagement;
using STCommonData.Context;
using STCommonData.GenericPatterns;
using STDataManagementLogic.ViewModels;
using STOLIndexManagement;
using STUIComponents.AppDrvRestore;
using STUIComponents.CopyFile;
using STUIComponents.DataBackup;
using STUIComponents.DataRestore;
using STUIComponents.FactorySetup;
using STUIComponents.Indexer;
using STUIComponents.Quotas;
using STUIComponents.RecoveryMedia;
using STUIComponents.RescueDisk;
using STUIComponents.SelectiveRecovery;
using STUIComponents.SystemBackup;
using STUIComponents.SystemRestore;
using STUIComponents.Upgrade;
using STUICore;
using STUICore.ActivityLog;
using STUICore.Backup.Cdp;
using STUICore.Backup.Cloud;
using STUICore.Backup.Common;
using STUICore.Backup.DataBackup;
using STUICore.Backup.SystemBackup;
using STUICore.Core;
using STUICore.DashBoard;
using STUICore.Eula;
using STUICore.Logging;
using STUICore.Migration;
using STUICore.MonitorNetwork;
using STUICore.Notification;
using STUICore.Pipe;
using STUICore.Power;
using STUICore.Pulse;
using STUICore.RecoveryMedia;
using STUICore.RecoveryMedia.Adr;
using STUICore.RecoveryMedia.OsMedia;
using STUICore.RecoveryMedia.Rmc;
using STUICore.Restore.Common;
using STUICore.UpdateService;
using STUICore.Upgrade;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using STUIViews;
using STUIViews.Restore;
using ShellLib;
using WCFComm;
using eu.velrabex.windows.progress;
using eu_me_Class_Lib.IViewModel;
using eu_me_UserControlWPF.Core;

namespace WCFComm
{
    public enum ToasterMessageEnum
    {
        ADR_ARCHIVED_REFRESH_DETECTION,
        BACKUPPROCESSLNCH_MSG,
        BACKUP_ERROR_DEVICE_FULL,
        BUSY_ICON,
        CDPSettingsChanged_Successfully,
        CDP_ACTIVATION_CHANGE,
        ClearRestoreNotifEvent,
        FIRST_UPGRADE,
        HlpToaster_Detach,
        HlpToaster_DisableRelaunch,
        HlpToaster_EnableCancel,
        HlpToaster_EnableRelaunch,
        HlpToaster_Update,
        IDLE_ICON,
        MSG_ACTION_MODIF_PROFIL,
        MessageReportsDeleted,
        ONLINEBACKUP_BACKUPRESTORE_START_BACKUP,
        ONLINEBACKUP_DASHBOARD_START,
        ONLINEBACKUP_DASHBOARD_STOP,
        ONLINEBACKUP_PULSE_STOP,
        ONLINEBACKUP_TOASTER_QUIT,
        ORBROfflineCDPChanged,
        ORBRScheduleCDPChanged,
        ProtectionIndChgNotifMsg,
        ProtectionIndexChange,
        SCHEDULER_END_TASK,
        SCHEDULER_PERFORMING_TASK,
        SCHEDULER_PERFORMING_TASK_SCHEDULE,
        SHOWTOASTER_CLOUDACTIVATION,
        SHOWTOASTER_CLOUDDEACTIVATION,
        TOASTERMSG_DBRUIISMINIZED,
        ToasterMessage_RMC_Creation_Done,
        ToasterRecoveryMediaRefresh,
        UpgradeSucceeded,
        api_ToasterNewSchedulerInfoForActivatedProfile,
        toasterLaunchProtectionListView,
        toasterOLTabSendCommand,
    }
}
