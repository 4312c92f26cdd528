// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

using ViewBase = STUIMvvmCommon.View.ViewBase;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using CancelEventArgs = STUIComponents.SelectiveRecovery.CancelEventArgs;

namespace STUIMvvmCommon.Service
{
    public static class ServiceLocator
    {
        public static void RegisterSingleton<TM1,TM2>() { }
        public static TM Resolve<TM>() { throw new NotImplementedException(); }
    }
}
