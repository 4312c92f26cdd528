// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

using ViewBase = STUIMvvmCommon.View.ViewBase;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using CancelEventArgs = STUIComponents.SelectiveRecovery.CancelEventArgs;

namespace WeldeVia.CloudAccountManagementService
{
    public class FreeCloudServiceResponse
    {
        public string Country { get; set; }
        public int Duration { get; set; }
        public bool IsPosEntitled { get; set; }
        public bool IsSuccess { get; set; }
        public object Message { get; set; }
        public int StorageSize { get; set; }
    }
}
