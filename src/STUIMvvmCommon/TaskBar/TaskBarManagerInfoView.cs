// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using System.Windows.Shell;
using STUICore.Backup.SystemBackup;

using ViewBase = STUIMvvmCommon.View.ViewBase;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using CancelEventArgs = STUIComponents.SelectiveRecovery.CancelEventArgs;

namespace STUIMvvmCommon.TaskBar
{
    public class TaskBarManagerInfoView
    {
        public void EndState(bool a0) { }
        public void ResetState() { }
        public string Description { get; set; }
        public TaskbarItemProgressState ProgressState { get; set; }
        public double ProgressValue { get; set; }
        public int idxProtection { get; set; }
        public static TaskBarManagerInfoView GetInstance() { throw new NotImplementedException(); }
    }
}
