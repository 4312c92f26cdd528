// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

using ViewBase = STUIMvvmCommon.View.ViewBase;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using CancelEventArgs = STUIComponents.SelectiveRecovery.CancelEventArgs;

namespace STUIViews
{
    public class LBBackup : IBackup
    {
        public LBBackup() { }
        public string ArchiveName { get; set; }
        public string GUID { get; set; }
        public int Id { get; set; }
        public LBVolume TargetVolume { get; set; }
        public int Type { get; set; }
    }
}
