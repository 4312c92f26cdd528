// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using STUIMvvmCommon.ViewModel;

using ViewBase = STUIMvvmCommon.View.ViewBase;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using CancelEventArgs = STUIComponents.SelectiveRecovery.CancelEventArgs;

namespace STUIMvvmCommon.View
{
    public class ViewBase : UserControl
    {
        public ViewModelBase VM { get; set; }
        public static void ChangeMainView(object view, bool showBackButton = false, bool isHome = false, bool showNewWindow = false) { }
        public static void ChangeSubView(object view, bool showBackButton = false) { }
        public static void LockUI() { }
        public static object LockUI(bool acceptTabNavigation) { throw new NotImplementedException(); }
        public static void UnLockUI() { }
        public static ViewBase CurrentMainView { get; set; }
        public static object CurrentMainWindowViewModel { get; set; }
        public static ViewBase CurrentSubView { get; set; }
    }
}
