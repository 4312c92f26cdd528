// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUIMvvmCommon.View;

using ViewBase = STUIMvvmCommon.View.ViewBase;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using CancelEventArgs = STUIComponents.SelectiveRecovery.CancelEventArgs;

namespace STUIViews.Backup.CDP
{
    public class CDPExcludeView : ViewBase
    {
        public CDPExcludeView() { }
    }
}
