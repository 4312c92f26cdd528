// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using System.Windows;
using STUIViews;

using ViewBase = STUIMvvmCommon.View.ViewBase;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using CancelEventArgs = STUIComponents.SelectiveRecovery.CancelEventArgs;

namespace STUIMvvmCommon.UI
{
    public interface IMainWindowViewModel
    {
        double DefaultMainWindowHeight { get; }
        double DefaultMainWindowMinHeight { get; }
        double DefaultMainWindowMinWidth { get; }
        double DefaultMainWindowWidth { get; }
        bool IsDscSize { get; }
        Window MainWindow { get; set; }
    }
}
