namespace WeldeVia.CloudAccountManagementService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Name="ICloudAccountManagement", ConfigurationName="CloudAccountManagementService.ICloudAccountManagement")]
    public interface ICloudAccountManagement {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudAccountManagement/GetAccountInformation", ReplyAction="http://tempuri.org/ICloudAccountManagement/GetAccountInformationResponse")]
        WeldeVia.CloudAccountManagementService.AccountInformation GetAccountInformation(string referenceNumber, string serviceTag, string key1);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudAccountManagement/CancelSubscription", ReplyAction="http://tempuri.org/ICloudAccountManagement/CancelSubscriptionResponse")]
        WeldeVia.CloudAccountManagementService.ServiceResponse CancelSubscription(string referenceNumber, string serviceTag, string key1);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudAccountManagement/RenewSubscription", ReplyAction="http://tempuri.org/ICloudAccountManagement/RenewSubscriptionResponse")]
        WeldeVia.CloudAccountManagementService.RenewalServiceResponse RenewSubscription(string referenceNumber, string serviceTag, string key1);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudAccountManagement/ReinstateSubscription", ReplyAction="http://tempuri.org/ICloudAccountManagement/ReinstateSubscriptionResponse")]
        WeldeVia.CloudAccountManagementService.ServiceResponse ReinstateSubscription(string referenceNumber, string serviceTag, string key1);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudAccountManagement/GetUpgradeUri", ReplyAction="http://tempuri.org/ICloudAccountManagement/GetUpgradeUriResponse")]
        WeldeVia.CloudAccountManagementService.UpgradeUrlServiceResponse GetUpgradeUri(string referenceNumber, string serviceTag, string key1, STUICore.UpdateService.Brand brand, string language);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudAccountManagement/GetFreeTrialAvailabilityInformation", ReplyAction="http://tempuri.org/ICloudAccountManagement/GetFreeTrialAvailabilityInformationResponse")]
        WeldeVia.CloudAccountManagementService.FreeCloudServiceResponse GetFreeTrialAvailabilityInformation(string serviceTag, string key1, object softwareRevision, STUICore.UpdateService.Brand brand, string lineOfBusiness, object systemModel, STUICore.UpdateService.Architecture architecture, bool isPremium, string language);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class CloudAccountManagementClient : System.ServiceModel.ClientBase<WeldeVia.CloudAccountManagementService.ICloudAccountManagement>, WeldeVia.CloudAccountManagementService.ICloudAccountManagement {
        
        public CloudAccountManagementClient() {
        }
        
        public WeldeVia.CloudAccountManagementService.AccountInformation GetAccountInformation(string referenceNumber, string serviceTag, string key1) {
            return base.Channel.GetAccountInformation(referenceNumber, serviceTag, key1);
        }
        
        public WeldeVia.CloudAccountManagementService.ServiceResponse CancelSubscription(string referenceNumber, string serviceTag, string key1) {
            return base.Channel.CancelSubscription(referenceNumber, serviceTag, key1);
        }
        
        public WeldeVia.CloudAccountManagementService.RenewalServiceResponse RenewSubscription(string referenceNumber, string serviceTag, string key1) {
            return base.Channel.RenewSubscription(referenceNumber, serviceTag, key1);
        }
        
        public WeldeVia.CloudAccountManagementService.ServiceResponse ReinstateSubscription(string referenceNumber, string serviceTag, string key1) {
            return base.Channel.ReinstateSubscription(referenceNumber, serviceTag, key1);
        }
        
        public WeldeVia.CloudAccountManagementService.UpgradeUrlServiceResponse GetUpgradeUri(string referenceNumber, string serviceTag, string key1, STUICore.UpdateService.Brand brand, string language) {
            return base.Channel.GetUpgradeUri(referenceNumber, serviceTag, key1, brand, language);
        }
        
        public WeldeVia.CloudAccountManagementService.FreeCloudServiceResponse GetFreeTrialAvailabilityInformation(string serviceTag, string key1, object softwareRevision, STUICore.UpdateService.Brand brand, string lineOfBusiness, object systemModel, STUICore.UpdateService.Architecture architecture, bool isPremium, string language) {
            return base.Channel.GetFreeTrialAvailabilityInformation(serviceTag, key1, softwareRevision, brand, lineOfBusiness, systemModel, architecture, isPremium, language);
        }
    }
}
