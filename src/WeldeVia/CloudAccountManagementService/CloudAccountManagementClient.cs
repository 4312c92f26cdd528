// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using MSHTML;
using STUICore.UpdateService;

using ViewBase = STUIMvvmCommon.View.ViewBase;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using CancelEventArgs = STUIComponents.SelectiveRecovery.CancelEventArgs;

namespace WeldeVia.CloudAccountManagementService
{
    public class CloudAccountManagementClient
    {
        public CloudAccountManagementClient() { }
        public ServiceResponse CancelSubscription(string a0, string a1, string a2) { throw new NotImplementedException(); }
        public AccountInformation GetAccountInformation(string a0, string a1, string a2) { throw new NotImplementedException(); }
        public FreeCloudServiceResponse GetFreeTrialAvailabilityInformation(string a0, string a1, object a2, Brand a3, string a4, object a5, Architecture a6, bool a7, string a8) { throw new NotImplementedException(); }
        public UpgradeUrlServiceResponse GetUpgradeUri(string a0, string a1, string a2, Brand a3, string a4) { throw new NotImplementedException(); }
        public ServiceResponse ReinstateSubscription(string a0, string a1, string a2) { throw new NotImplementedException(); }
        public RenewalServiceResponse RenewSubscription(string a0, string a1, string a2) { throw new NotImplementedException(); }
    }
}
