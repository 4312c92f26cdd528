// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using System.ComponentModel;

using ViewBase = STUIMvvmCommon.View.ViewBase;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using CancelEventArgs = STUIComponents.SelectiveRecovery.CancelEventArgs;

namespace STUIViews
{
    public class VMDataIndexManager
    {
        public VMDataIndexManager() { }
        public VMDataIndexManager(object a0) { }
        public event EventHandler<PropertyChangedEventArgs> PropertyChanged;
        public void ClearRestoreList() { }
        public void RefreshParentChildren(VMSavedItemTreeViewItem a0) { }
        public void ReloadIndexManager() { }
        public void SetLoadLibraryList(Dictionary<string, List<string>> a0) { }
        public List<object> StartBuildDeleteFile(VMSavedItemTreeViewItem a0) { throw new NotImplementedException(); }
        public void StartBuildDeleteList() { }
        public void StartBuildRestoreList(bool a0, bool a1) { }
        public void StartClearRestoreList() { }
        public object DeleteListFileAndFolder { get; set; }
        public bool IsBusy { get; set; }
        public List<IFileVersion> RestoreList { get; set; }
        public List<VMSavedItemTreeViewItem> SearchResult { get; set; }
        public SearchRoot SearchRoot { get; set; }
    }
}
