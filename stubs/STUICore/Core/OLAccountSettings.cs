// Working replacement for the product's STUICore library, which is not available (STUICore.Core): written from what the program calls.
namespace STUICore.Core
{
    public class OLAccountSettings
    {
        public string CleverBridgeRefID { get; set; }

        public bool IsTrial { get; set; }

        public uint TrialDuration { get; set; }

        public uint TrialStorageSize { get; set; }

        public string TwoISOLetterCountry { get; set; }

        public string TwoISOLetterLanguage { get; set; }

        public string accountname { get; set; }

        public string address1 { get; set; }

        public string address2 { get; set; }

        public int appid { get; set; }

        public uint autorenew { get; set; }

        public string brand { get; set; }

        public string businessphone { get; set; }

        public string cellphone { get; set; }

        public string city { get; set; }

        public string country { get; set; }

        public string customernumber { get; set; }

        public string emailaddress { get; set; }

        public string firstname { get; set; }

        public string homenumber { get; set; }

        public string language { get; set; }

        public string lastname { get; set; }

        public string licensekey { get; set; }

        public string lob { get; set; }

        public string mod { get; set; }

        public string postal { get; set; }

        public string servicetag { get; set; }

        public string sku { get; set; }

        public string state { get; set; }
    }
}
