// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

using ViewBase = STUIMvvmCommon.View.ViewBase;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using CancelEventArgs = STUIComponents.SelectiveRecovery.CancelEventArgs;

namespace WeldeVia.Implementation.Manage
{
    public enum Features
    {
        Archive,
        Archiving,
        Cloud,
        Delete,
        Manage,
        Merge,
        Quota,
    }
}
