// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using System.Globalization;

using ViewBase = STUIMvvmCommon.View.ViewBase;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using CancelEventArgs = STUIComponents.SelectiveRecovery.CancelEventArgs;

namespace DbrResources.Converters
{
    public class SizeToTextConverter
    {
        public SizeToTextConverter() { }
        public object Convert(ValueType a0, Type a1, string a2, CultureInfo a3) { throw new NotImplementedException(); }
    }
}
