// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUIMvvmCommon.View;

using ViewBase = STUIMvvmCommon.View.ViewBase;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using CancelEventArgs = STUIComponents.SelectiveRecovery.CancelEventArgs;

namespace STUIViews.Backup.CloudBackup.UserAccount
{
    public class CloudBackupUserAccountView : ViewBase
    {
        public CloudBackupUserAccountView() { }
        public int SecurityScore() { throw new NotImplementedException(); }
        public string UserCredInSecurePassword { get; set; }
        public object UserCredPassword { get; set; }
        public string UserInsecurePassword { get; set; }
        public string UserInsecurePasswordCtrl { get; set; }
        public object UserPassword { get; set; }
    }
}
