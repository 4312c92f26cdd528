// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

using ViewBase = STUIMvvmCommon.View.ViewBase;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using CancelEventArgs = STUIComponents.SelectiveRecovery.CancelEventArgs;

namespace STUIViews
{
    public class FBExtension
    {
        public List<CategoryFBExtension> Categories { get; set; }
        public static object LoadFromFile(string a0) { throw new NotImplementedException(); }
    }
}
