// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUIViews;

using ViewBase = STUIMvvmCommon.View.ViewBase;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using CancelEventArgs = STUIComponents.SelectiveRecovery.CancelEventArgs;

namespace STUIViews.Backup
{
    public class BackupFSBInfo
    {
        public BackupFSBInfo() { }
        public object ComponentID { get; set; }
        public DateTime Date { get; set; }
        public string ErrorMessage { get; set; }
        public ExclusionInfo ExclusionRules { get; set; }
        public bool IsScheduled { get; set; }
        public bool Success { get; set; }
    }
}
