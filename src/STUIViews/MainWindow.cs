// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using STUIMvvmCommon.Service;

using ViewBase = STUIMvvmCommon.View.ViewBase;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using CancelEventArgs = STUIComponents.SelectiveRecovery.CancelEventArgs;

namespace STUIViews
{
    public class MainWindow : Window
    {
        public void EndPopup() { }
        public void WindowNormalState() { }
        public ContentControl Placeholder { get; set; }
        public static MainWindow GetInstance() { throw new NotImplementedException(); }

        public delegate bool DialogCallbackDelegate(MessageBoxResult a0);

        public delegate bool QuotasDialogCallbackDelegate(MessageBoxResult a0, int a1);
    }
}
