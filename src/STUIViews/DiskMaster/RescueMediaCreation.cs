// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUIMvvmCommon.ViewModel;

using ViewBase = STUIMvvmCommon.View.ViewBase;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using CancelEventArgs = STUIComponents.SelectiveRecovery.CancelEventArgs;

namespace STUIViews.DiskMaster
{
    public class RescueMediaCreation
    {
        public RescueMediaCreation() { }
        public ViewModelBase VM { get; set; }
    }
}
