// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUIComponents.SelectiveRecovery;

using ViewBase = STUIMvvmCommon.View.ViewBase;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using CancelEventArgs = STUIComponents.SelectiveRecovery.CancelEventArgs;

namespace STUIViews
{
    public class PhSelectRecoveryHandler
    {
        public PhSelectRecoveryHandler() { }
        public void EnumerateContent(string a0, string a1) { }
        public void EnumerateFFBContent(string a0, string a1) { }
        public void ExtractFiles(string a0) { }
        public void SetAlternateTarget(string a0) { }
        public Action<CancelEventArgs> Cancelled { get; set; }
        public Action<RecoveryImageFileCollection> EnumerateContentDoneFunc { get; set; }
        public Action<PositionChangedEventArgs> PositionChanged { get; set; }
        public Action<ExtractionRangeChangedEventArgs> RangeChanged { get; set; }
        public Action<RestoreEndEventArgs> RestoreEndEvent { get; set; }
        public Action<RestoreErrorEventArgs> RestoreErrorEvent { get; set; }
        public Action<RestoreOverWriteFileInformationeventArgs> RestoreOverwrite { get; set; }
    }
}
