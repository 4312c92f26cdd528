// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUICore.RecoveryMedia;

using ViewBase = STUIMvvmCommon.View.ViewBase;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using CancelEventArgs = STUIComponents.SelectiveRecovery.CancelEventArgs;

namespace STUIViews
{
    public class ArchivingInfo
    {
        public ArchivingInfo() { }
        public object ComponentID { get; set; }
        public DateTime Date { get; set; }
        public string ErrorMessage { get; set; }
        public MediaType MediaType { get; set; }
        public int NbMedia { get; set; }
        public bool Success { get; set; }
    }
}
