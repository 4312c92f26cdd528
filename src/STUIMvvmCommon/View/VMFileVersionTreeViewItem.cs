// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUIViews;

using ViewBase = STUIMvvmCommon.View.ViewBase;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using CancelEventArgs = STUIComponents.SelectiveRecovery.CancelEventArgs;

namespace STUIMvvmCommon.View
{
    public class VMFileVersionTreeViewItem : MVVMTreeViewItemBase
    {
        public VMFileVersionTreeViewItem() { }
        public bool? IsChecked { get; set; }
        public IFileVersion Version { get; set; }
    }
}
