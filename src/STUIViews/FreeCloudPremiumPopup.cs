// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using System.Windows;
using STUIMvvmCommon.ViewModel;

using ViewBase = STUIMvvmCommon.View.ViewBase;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using CancelEventArgs = STUIComponents.SelectiveRecovery.CancelEventArgs;

namespace STUICore.Backup.Cloud
{
    public class FreeCloudPremiumPopup : Window
    {
        public FreeCloudPremiumPopup() { }
        public int SecurityScore() { throw new NotImplementedException(); }
        public string UserInsecurePassword { get; set; }
        public string UserInsecurePasswordCtrl { get; set; }
        public ViewModelBase VM { get; set; }
    }
}
