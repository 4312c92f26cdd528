// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using System.Globalization;

using ViewBase = STUIMvvmCommon.View.ViewBase;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using CancelEventArgs = STUIComponents.SelectiveRecovery.CancelEventArgs;

namespace TranslateFrmk
{
    public class GenericTranslateManager
    {
        public void SetCurrentCulture(int a0) { }
        public void TryGetValue(string a0, ref string a1) { }
        public string getValueByKey(string a0) { throw new NotImplementedException(); }
        public string BaseLanguage { get; set; }
        public CultureInfo PUCurrentCulture { get; set; }
        public static GenericTranslateManager GetInstance() { throw new NotImplementedException(); }
        public static GenericTranslateManager Instance { get; set; }
    }
}
