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
    public class OLAccountSettings
    {
        public OLAccountSettings() { }
        public string CleverBridgeRefID { get; set; }
        public bool IsTrial { get; set; }
        public uint TrialDuration { get; set; }
        public uint TrialStorageSize { get; set; }
        public string TwoISOLetterCountry { get; set; }
        public string TwoISOLetterLanguage { get; set; }
        public string accountname { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public int appid { get; set; }
        public uint autorenew { get; set; }
        public string brand { get; set; }
        public string businessphone { get; set; }
        public string cellphone { get; set; }
        public string city { get; set; }
        public string country { get; set; }
        public string customernumber { get; set; }
        public string emailaddress { get; set; }
        public string firstname { get; set; }
        public string homenumber { get; set; }
        public string language { get; set; }
        public string lastname { get; set; }
        public string licensekey { get; set; }
        public string lob { get; set; }
        public string mod { get; set; }
        public string postal { get; set; }
        public string servicetag { get; set; }
        public string sku { get; set; }
        public string state { get; set; }
    }
}
