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

namespace STUICore.Core
{
    public class MediaDetectionEventArgs
    {
        public DeviceEventType DeviceEventType { get; set; }
        public RmcDrvInfo DrvInfo { get; set; }
    }
}
