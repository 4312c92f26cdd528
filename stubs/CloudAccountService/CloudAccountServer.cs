// Stand-in for the cloud account management web service (Accman: subscription state, cancel / renew / reinstate,
// the purchase page address, the free-trial offer) and for the web pages around it (Cleverbridge purchase pages,
// the online backup portal). A WCF service host (BasicHttpBinding) at http://127.0.0.1:port/CloudAccountManagement
// and plain pages under http://127.0.0.1:port+1/Web/, started with CloudAccountServer.Start(port) or Start() (port from
// the app setting "CloudAccountServicePort"), answering from the accounts kept by CloudAccountStore. It declares its
// own copy of the program's contract (same names and namespaces). The billing side stays unpaid: no subscription to
// cancel, renew or reinstate unless a test records a purchase, no trial, and the purchase pages sell nothing (no KEY2 in them).
namespace CloudAccountService
{
    using System;
    using System.Configuration;
    using System.Net;
    using System.Text;
    using System.Runtime.Serialization;
    using System.ServiceModel;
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
        private string pagesUrl;

        public static ServiceHost Start()
        {
            return Start(int.Parse(ConfigurationManager.AppSettings["CloudAccountServicePort"]));
        }

        /// <summary>
        /// Opens the service on the port and the pages on the next port; Close() the host to stop both
        /// </summary>
        public static ServiceHost Start(int port)
        {
            var pages = new HttpListener();
            pages.Prefixes.Add("http://127.0.0.1:" + (port + 1) + "/Web/");
            var host = new ServiceHost(new CloudAccountServer { pagesUrl = "http://127.0.0.1:" + (port + 1) + "/Web/" }, new Uri("http://127.0.0.1:" + port + "/CloudAccountManagement"));
            host.AddServiceEndpoint(typeof(ICloudAccountManagement), new BasicHttpBinding(), string.Empty);
            pages.Start();
            pages.BeginGetContext(Answer, pages);
            host.Open();
            host.Closed += (sender, e) => pages.Close();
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
            return new RenewalServiceResponse { IsSuccess = true, ActionType = ActionType.Url, Url = this.PurchasePage(referenceNumber, serviceTag, "renew") };
        }

        public UpgradeUrlServiceResponse GetUpgradeUri(string referenceNumber, string serviceTag, string key1, Brand brand, string language)
        {
            return new UpgradeUrlServiceResponse { Url = this.PurchasePage(referenceNumber, serviceTag, "upgrade-" + brand + "-" + language) };
        }

        public FreeCloudServiceResponse GetFreeTrialAvailabilityInformation(string serviceTag, string key1, object softwareRevision, Brand brand, string lineOfBusiness, object systemModel, Architecture architecture, bool isPremium, string language)
        {
            return new FreeCloudServiceResponse { Country = string.Empty, Message = "No trial offer" };
        }

        /// <summary>
        /// Answers every page (purchase, renewal, portal...) with a page that says what was asked and that nothing is sold
        /// </summary>
        private static void Answer(IAsyncResult result)
        {
            var pages = (HttpListener)result.AsyncState;
            HttpListenerContext context;
            try
            {
                context = pages.EndGetContext(result);
                pages.BeginGetContext(Answer, pages);
            }
            catch (Exception)
            {
                return;
            }

            byte[] page = Encoding.UTF8.GetBytes("<html><head><title>WeldeVia</title></head><body><p>" + WebUtility.HtmlEncode(context.Request.Url.PathAndQuery)
                + "</p><p>Stand-in page: nothing can be bought here.</p></body></html>");
            context.Response.ContentType = "text/html; charset=utf-8";
            context.Response.OutputStream.Write(page, 0, page.Length);
            context.Response.Close();
        }

        private string PurchasePage(string referenceNumber, string serviceTag, string action)
        {
            return this.pagesUrl + "Purchase/" + Uri.EscapeDataString(action) + "?ref=" + Uri.EscapeDataString(referenceNumber ?? string.Empty)
                + "&tag=" + Uri.EscapeDataString(serviceTag ?? string.Empty);
        }

        private bool SetCancelled(string referenceNumber, bool cancelled)
        {
            var account = CloudAccountStore.FindByPurchase(referenceNumber);
            return account != null && CloudAccountStore.Update(account.Login, a => a.IsSubscriptionCancelled = cancelled);
        }
    }
}
