// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUICore.Backup.SystemBackup;
using STUICore.Pulse;
using STUIMvvmCommon.ViewModel;

using ViewBase = STUIMvvmCommon.View.ViewBase;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using CancelEventArgs = STUIComponents.SelectiveRecovery.CancelEventArgs;

namespace STUIMvvmCommon.View
{
    public class ProcessInfo
    {
        public ProcessInfo() { }
        public string CurrentFile { get; set; }
        public string Description { get; set; }
        public string DescriptionEx { get; set; }
        public ProcessControlState State { get; set; }
    }
}
