// Stand-in for the online backup servers' account database (the cloud account service, the Kinetic online
// backup server and the Cleverbridge billing records behind them): the accounts created on this machine, kept in
// "CloudAccounts.xml" in the data folder. No purchase is ever made here: an account has no paid storage, no
// subscription that can be renewed unless a test's own call records one, and no trial.
namespace CloudAccountService
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;
    using STUICore.Core;

    public class CloudMachine
    {
        public string MachineAuth { get; set; }

        public string ServiceTag { get; set; }

        public string LicenseCode { get; set; }

        public int Archive { get; set; }
    }

    public class CloudAccount
    {
        public CloudAccount()
        {
            this.Machines = new List<CloudMachine>();
            this.Details = new List<string>();
        }

        public string Login { get; set; }

        public string Password { get; set; }

        public string MemberAuth { get; set; }

        /// <summary>
        /// The account's form fields ("name=value"): e-mail, names, address, phones, country...
        /// </summary>
        public List<string> Details { get; set; }

        public List<CloudMachine> Machines { get; set; }

        /// <summary>
        /// Storage bought or granted, in bytes (0: nothing paid)
        /// </summary>
        public long StorageSize { get; set; }

        public DateTime ExpireTime { get; set; }

        /// <summary>
        /// Cleverbridge reference number of the purchase the account came from
        /// </summary>
        public string PurchaseId { get; set; }

        public string SubscriptionId { get; set; }

        public bool IsSubscriptionCancelled { get; set; }

        public bool IsRenewable { get; set; }

        public string Get(string name)
        {
            var line = this.Details.FirstOrDefault(d => d.StartsWith(name + "=", StringComparison.Ordinal));
            return line == null ? string.Empty : line.Substring(name.Length + 1);
        }

        public void Set(string name, string value)
        {
            this.Details.RemoveAll(d => d.StartsWith(name + "=", StringComparison.Ordinal));
            this.Details.Add(name + "=" + (value ?? string.Empty));
        }
    }

    public static class CloudAccountStore
    {
        private static readonly object Sync = new object();

        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(List<CloudAccount>), new XmlRootAttribute("CloudAccounts"));

        public static string FilePath
        {
            get { return DataFolder.Combine("CloudAccounts.xml"); }
        }

        public static List<CloudAccount> Load()
        {
            lock (Sync)
            {
                if (!File.Exists(FilePath))
                {
                    return new List<CloudAccount>();
                }

                using (var stream = File.OpenRead(FilePath))
                {
                    return (List<CloudAccount>)Serializer.Deserialize(stream);
                }
            }
        }

        public static CloudAccount Find(string login)
        {
            return Load().FirstOrDefault(a => string.Equals(a.Login, login, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Sign-in: the account whose name and password both match, or null
        /// </summary>
        public static CloudAccount SignIn(string login, string password)
        {
            var account = Find(login);
            return account != null && !string.IsNullOrEmpty(password) && account.Password == password ? account : null;
        }

        public static CloudAccount FindByPurchase(string purchaseId)
        {
            return string.IsNullOrEmpty(purchaseId) ? null : Load().FirstOrDefault(a => a.PurchaseId == purchaseId);
        }

        /// <summary>
        /// Adds an account; false when the name is empty or taken
        /// </summary>
        public static bool Create(CloudAccount account)
        {
            lock (Sync)
            {
                var accounts = Load();
                if (string.IsNullOrEmpty(account.Login) || string.IsNullOrEmpty(account.Password)
                    || accounts.Any(a => string.Equals(a.Login, account.Login, StringComparison.OrdinalIgnoreCase)))
                {
                    return false;
                }

                account.MemberAuth = Guid.NewGuid().ToString("N");
                accounts.Add(account);
                Save(accounts);
                return true;
            }
        }

        /// <summary>
        /// Reads the account, lets the change act on it and writes it back; false when the account does not exist
        /// </summary>
        public static bool Update(string login, Action<CloudAccount> change)
        {
            lock (Sync)
            {
                var accounts = Load();
                var account = accounts.FirstOrDefault(a => string.Equals(a.Login, login, StringComparison.OrdinalIgnoreCase));
                if (account == null)
                {
                    return false;
                }

                change(account);
                Save(accounts);
                return true;
            }
        }

        /// <summary>
        /// Records a purchase on the account (called by tests only: nothing in the program buys)
        /// </summary>
        public static bool RecordPurchase(string login, string purchaseId, long storageSize, DateTime expireTime, bool renewable)
        {
            return Update(login, a =>
            {
                a.PurchaseId = purchaseId;
                a.SubscriptionId = purchaseId;
                a.StorageSize = storageSize;
                a.ExpireTime = expireTime;
                a.IsRenewable = renewable;
                a.IsSubscriptionCancelled = false;
            });
        }

        private static void Save(List<CloudAccount> accounts)
        {
            using (var stream = File.Create(FilePath))
            {
                Serializer.Serialize(stream, accounts);
            }
        }
    }
}
