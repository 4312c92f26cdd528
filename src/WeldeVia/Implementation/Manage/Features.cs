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
using DbrResources.Converters;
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
using STUIMvvmCommon;
using STUIMvvmCommon.Service;
using STUIMvvmCommon.Service.FrameworkDialogs.OpenFile;
using STUIMvvmCommon.TaskBar;
using STUIMvvmCommon.UI;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using STUIViews;
using STUIViews.About;
using STUIViews.ActivityLog;
using STUIViews.Backup;
using STUIViews.Backup.CDP;
using STUIViews.Backup.CloudBackup;
using STUIViews.Backup.CloudBackup.CDP;
using STUIViews.Backup.CloudBackup.Schedule;
using STUIViews.Backup.CloudBackup.UserAccount;
using STUIViews.Backup.DataBackup;
using STUIViews.Backup.LocalDataBackup;
using STUIViews.Backup.SystemBackup;
using STUIViews.Common;
using STUIViews.Common.Burning;
using STUIViews.DiskMaster;
using STUIViews.DiskMaster.Create;
using STUIViews.DiskMaster.Manage;
using STUIViews.DiskMaster.Repair;
using STUIViews.EULA;
using STUIViews.Manage;
using STUIViews.Manage.Archive;
using STUIViews.Manage.Cloud;
using STUIViews.Manage.Delete;
using STUIViews.Manage.Merge;
using STUIViews.Manage.Quotas;
using STUIViews.Migration;
using STUIViews.Notification;
using STUIViews.ProtectionIndex;
using STUIViews.Restore;
using STUIViews.Restore.AdrRestore;
using STUIViews.Restore.DataRestore;
using STUIViews.Restore.MyTorritixDownload;
using STUIViews.Restore.SystemRestore;
using STUIViews.Update;
using STUIViews.Upgrade;
using ShellLib;
using TranslateFrmk;
using WCFComm;
using WeldeVia.CloudAccountManagementService;
using WeldeVia.Implementation;
using WeldeVia.Implementation.Backup;
using WeldeVia.Implementation.Backup.System;
using WeldeVia.Implementation.Manage;
using WeldeVia.SpUpdateService;
using eu.velrabex.windows.progress;
using eu_me_Class_Lib.IViewModel;
using eu_me_UserControlWPF.Core;

using ViewBase = STUIMvvmCommon.View.ViewBase;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using CancelEventArgs = STUIComponents.SelectiveRecovery.CancelEventArgs;
using System.Windows.Threading;

namespace WeldeVia.Implementation.Manage
{
    public enum Features
    {
        Archive,
        Archiving,
        Cloud,
        Delete,
        Manage,
        Merge,
        Quota,
    }
}
