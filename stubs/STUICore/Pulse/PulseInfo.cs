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

namespace STUICore.Pulse
{
    public class PulseInfo
    {
        public DateTime AdrMedia { get; set; }
        public DateTime AdrUsb { get; set; }
        public object CdpVersionCount { get; set; }
        public int CloudCdpVersionCount { get; set; }
        public long CloudNbDocs { get; set; }
        public long CloudNbFiles { get; set; }
        public long CloudNbMovies { get; set; }
        public long CloudNbMusics { get; set; }
        public long CloudNbPictures { get; set; }
        public long CloudSize { get; set; }
        public long CloudStatus { get; set; }
        public long FfbNbDocs { get; set; }
        public long FfbNbFiles { get; set; }
        public long FfbNbMovies { get; set; }
        public long FfbNbMusics { get; set; }
        public long FfbNbPictures { get; set; }
        public long FfbSize { get; set; }
        public long FfbStatus { get; set; }
        public long FsbLocation { get; set; }
        public int FsbSize { get; set; }
        public int FsbStatus { get; set; }
        public bool IsCdpActivated { get; set; }
        public bool IsCloudActivated { get; set; }
        public bool IsCloudCdpActivated { get; set; }
        public DateTime LastCloud { get; set; }
        public DateTime LastFfb { get; set; }
        public DateTime LastFsb { get; set; }
        public int NbRmcMedia { get; set; }
        public int? NbRmcUsb { get; set; }
        public DateTime? NextCloud { get; set; }
        public int NextCloudType { get; set; }
        public DateTime? NextFfb { get; set; }
        public long NextFfbType { get; set; }
        public DateTime NextFsb { get; set; }
        public long NextFsbType { get; set; }
        public DateTime OsMedia { get; set; }
        public DateTime OsMediaUsb { get; set; }
        public int ProtectionIndex { get; set; }
        public DateTime RescueDisk { get; set; }
        public DateTime RmcMedia { get; set; }
        public DateTime RmcUsb { get; set; }
        public long SpaceRemaining { get; set; }
        public ValueType SpaceRemainingCloud { get; set; }
        public object SpaceRemainingFfb { get; set; }
        public DateTime Upgrade { get; set; }

        public enum State
        {
            SUCCEEDED,
            FAILED,
        }
    }
}
