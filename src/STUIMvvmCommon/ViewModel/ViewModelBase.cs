// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Input;

using ViewBase = STUIMvvmCommon.View.ViewBase;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using CancelEventArgs = STUIComponents.SelectiveRecovery.CancelEventArgs;
using System.Windows.Threading;

namespace STUIMvvmCommon.ViewModel
{
    public class ViewModelBase : DependencyObject
    {
        public ViewModelBase() { }
        public event EventHandler RequestClose;
        public virtual void CancelAction() { throw new NotImplementedException(); }
        public virtual void ClearEvent() { throw new NotImplementedException(); }
        public TM DeserializeFromFile<TM>(string a0) { throw new NotImplementedException(); }
        public void DispatcherTimerTick(object a0, EventArgs a1) { }
        public virtual bool IsWindowClosureAllowed() { throw new NotImplementedException(); }
        public void OnPropertyChanged(string a0) { }
        public void OnRequestClose(object a0) { }
        public virtual void RefreshDataContent() { throw new NotImplementedException(); }
        public void SerializeToFile(string a0) { }
        public bool AllowWindowClosure { get; set; }
        public ICommand CloseCommand { get; set; }
        public HelpContext CurrentHelpContext { get; set; }
        public bool IsCancelAction { get; set; }
        public Dispatcher MainDispatcher { get; set; }
    }
}
