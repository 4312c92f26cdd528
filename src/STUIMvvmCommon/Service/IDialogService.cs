// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Windows;
using System.Collections.Generic;

using ViewBase = STUIMvvmCommon.View.ViewBase;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using CancelEventArgs = STUIComponents.SelectiveRecovery.CancelEventArgs;

namespace STUIMvvmCommon.Service
{
    public interface IDialogService
    {
        MessageBoxResult ShowMessageBox(string a0, string a1, MessageBoxButton a2, MessageBoxImage a3);
    }
}
