// Stand-in for the cloud account management web service (Accman: subscription state, cancel / renew / reinstate,
// the purchase page address, the free-trial offer). A WCF service host (BasicHttpBinding) on loopback, started with
// CloudAccountServer.Start(port) or Start() (port from the app setting "CloudAccountServicePort"), answering from the
// accounts kept by CloudAccountStore. It declares its own copy of the program's contract (same names and namespaces).
// The billing side stays unpaid: no subscription to cancel, renew or reinstate, no trial, unless a test records one.
namespace CloudAccountService
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Runtime.Serialization;
    using System.ServiceModel;
    using STUICore.Core;
    using STUICore.UpdateService;

    [DataContract(Name = "ActionType", Namespace = "http://schemas.datacontract.org/2004/07/Accman")]
    public enum ActionType
    {
        [EnumMember]
        Api = 0,

        [EnumMember]
        Url = 1,
    }

    [DataContract(Name = "ServiceResponse", Namespace = "http://schemas.datacontract.org/2004/07/Accman")]
    public class ServiceResponse
    {
        [DataMember]
        public bool IsSuccess { get; set; }

        [DataMember]
        public string Message { get; set; }
    }

    [DataContract(Name = "RenewalServiceResponse", Namespace = "http://schemas.datacontract.org/2004/07/Accman")]
    public class RenewalServiceResponse
    {
        [DataMember]
        public ActionType ActionType { get; set; }

        [DataMember]
        public bool IsSuccess { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public string Url { get; set; }
    }

    [DataContract(Name = "AccountInformation", Namespace = "http://schemas.datacontract.org/2004/07/Accman")]
    public class AccountInformation
    {
        [DataMember]
        public bool IsCancelEnable { get; set; }

        [DataMember]
        public bool IsReinstateEnable { get; set; }

        [DataMember]
        public bool IsRenewalEnable { get; set; }
    }

    [DataContract(Name = "UpgradeUrlServiceResponse", Namespace = "http://schemas.datacontract.org/2004/07/Accman")]
    public class UpgradeUrlServiceResponse
    {
        [DataMember]
        public string Url { get; set; }
    }

    [DataContract(Name = "FreeCloudServiceResponse", Namespace = "http://schemas.datacontract.org/2004/07/Accman")]
    public class FreeCloudServiceResponse
    {
        [DataMember]
        public string Country { get; set; }

        [DataMember]
        public int Duration { get; set; }

        [DataMember]
        public bool IsPosEntitled { get; set; }

        [DataMember]
        public bool IsSuccess { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public int StorageSize { get; set; }
    }

    [ServiceContract(Name = "ICloudAccountManagement")]
    public interface ICloudAccountManagement
    {
        [OperationContract]
        AccountInformation GetAccountInformation(string referenceNumber, string serviceTag, string key1);

        [OperationContract]
        ServiceResponse CancelSubscription(string referenceNumber, string serviceTag, string key1);

        [OperationContract]
        RenewalServiceResponse RenewSubscription(string referenceNumber, string serviceTag, string key1);

        [OperationContract]
        ServiceResponse ReinstateSubscription(string referenceNumber, string serviceTag, string key1);

        [OperationContract]
        UpgradeUrlServiceResponse GetUpgradeUri(string referenceNumber, string serviceTag, string key1, Brand brand, string language);

        [OperationContract]
        FreeCloudServiceResponse GetFreeTrialAvailabilityInformation(string serviceTag, string key1, object softwareRevision, Brand brand, string lineOfBusiness, object systemModel, Architecture architecture, bool isPremium, string language);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class CloudAccountServer : ICloudAccountManagement
    {
        public static ServiceHost Start()
        {
            return Start(int.Parse(ConfigurationManager.AppSettings["CloudAccountServicePort"]));
        }

        /// <summary>
        /// Opens the service at http://127.0.0.1:port/CloudAccountManagement; Close() the host to stop it
        /// </summary>
        public static ServiceHost Start(int port)
        {
            var host = new ServiceHost(new CloudAccountServer(), new Uri("http://127.0.0.1:" + port + "/CloudAccountManagement"));
            host.AddServiceEndpoint(typeof(ICloudAccountManagement), new BasicHttpBinding(), string.Empty);
            host.Open();
            return host;
        }

        public AccountInformation GetAccountInformation(string referenceNumber, string serviceTag, string key1)
        {
            var account = CloudAccountStore.FindByPurchase(referenceNumber);
            bool paid = account != null && account.StorageSize > 0 && account.ExpireTime > DateTime.Now;
            return new AccountInformation
            {
                IsCancelEnable = paid && !account.IsSubscriptionCancelled,
                IsReinstateEnable = paid && account.IsSubscriptionCancelled,
                IsRenewalEnable = account != null && account.IsRenewable
            };
        }

        public ServiceResponse CancelSubscription(string referenceNumber, string serviceTag, string key1)
        {
            var state = this.GetAccountInformation(referenceNumber, serviceTag, key1);
            bool done = state.IsCancelEnable && this.SetCancelled(referenceNumber, true);
            return new ServiceResponse { IsSuccess = done, Message = done ? "Subscription cancelled" : "No active subscription" };
        }

        public ServiceResponse ReinstateSubscription(string referenceNumber, string serviceTag, string key1)
        {
            var state = this.GetAccountInformation(referenceNumber, serviceTag, key1);
            bool done = state.IsReinstateEnable && this.SetCancelled(referenceNumber, false);
            return new ServiceResponse { IsSuccess = done, Message = done ? "Subscription reinstated" : "No cancelled subscription" };
        }

        public RenewalServiceResponse RenewSubscription(string referenceNumber, string serviceTag, string key1)
        {
            if (!this.GetAccountInformation(referenceNumber, serviceTag, key1).IsRenewalEnable)
            {
                return new RenewalServiceResponse { IsSuccess = false, ActionType = ActionType.Api, Message = "Subscription is not renewable" };
            }

            // Renewing is a purchase: the answer is the purchase page, which takes no payment here
            return new RenewalServiceResponse { IsSuccess = true, ActionType = ActionType.Url, Url = PurchasePage(referenceNumber, serviceTag, "renew") };
        }

        public UpgradeUrlServiceResponse GetUpgradeUri(string referenceNumber, string serviceTag, string key1, Brand brand, string language)
        {
            return new UpgradeUrlServiceResponse { Url = PurchasePage(referenceNumber, serviceTag, "upgrade-" + brand + "-" + language) };
        }

        public FreeCloudServiceResponse GetFreeTrialAvailabilityInformation(string serviceTag, string key1, object softwareRevision, Brand brand, string lineOfBusiness, object systemModel, Architecture architecture, bool isPremium, string language)
        {
            bool offered = CloudAccountStore.TrialStorageSize > 0 && !string.IsNullOrEmpty(serviceTag)
                && !CloudAccountStore.Load().Exists(a => a.IsTrial && a.Machines.Exists(m => m.ServiceTag == serviceTag));
            return new FreeCloudServiceResponse
            {
                IsSuccess = offered,
                IsPosEntitled = false,
                StorageSize = offered ? (int)CloudAccountStore.TrialStorageSize : 0,
                Duration = offered ? (int)CloudAccountStore.TrialDuration : 0,
                Country = string.Empty,
                Message = offered ? "Trial available" : "No trial offer"
            };
        }

        /// <summary>
        /// Stand-in for the Cleverbridge purchase pages: a local page saying that no purchase can be made, with the
        /// request in its address. It carries none of the markers (KEY2, DBRPRODUCTID...) a paid order page has.
        /// </summary>
        private static string PurchasePage(string referenceNumber, string serviceTag, string action)
        {
            string path = DataFolder.Combine("PurchasePage.html");
            File.WriteAllText(path, "<html><head><title>Purchase</title></head><body><p>Purchases are not available: nothing was bought.</p></body></html>");
            return new Uri(path).AbsoluteUri + "?action=" + Uri.EscapeDataString(action)
                + "&ref=" + Uri.EscapeDataString(referenceNumber ?? string.Empty) + "&tag=" + Uri.EscapeDataString(serviceTag ?? string.Empty);
        }

        private bool SetCancelled(string referenceNumber, bool cancelled)
        {
            var account = CloudAccountStore.FindByPurchase(referenceNumber);
            return account != null && CloudAccountStore.Update(account.Login, a => a.IsSubscriptionCancelled = cancelled);
        }
    }
}
