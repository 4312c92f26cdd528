// Stand-in for the online backup engine's account manager (STOLIndexManagement, talking to the Kinetic online
// backup server): creates and signs in to the accounts kept by CloudAccountService.CloudAccountStore, binds this
// machine and its licence key to them, reports the account's storage use (the files in the CloudStore folder of the
// data folder) and deletes files from that store. No trial is offered; storage comes only from the billing records,
// which stay unpaid unless a test records a purchase.
namespace STOLIndexManagement
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using CloudAccountService;
    using STCommonData.BackupManagement;
    using STCommonData.Context;
    using STUICore.Core;
    using STUIViews;

    public class OLAccountManager
    {
        public event Action<List<object>, DeleteReasonCodeError> OnDeleteEnd;

        public event Action<int, string> OnNotifyDeleteFileProgressInfo;

        private OLAccount currentAccount;

        /// <summary>
        /// The account RefreshCurrentAccountInfoExtended read: the signed-in account when it has not been read yet
        /// </summary>
        public OLAccount CurrentAccount
        {
            get
            {
                if (this.currentAccount == null)
                {
                    this.RefreshCurrentAccountInfoExtended(false);
                }

                return this.currentAccount;
            }

            private set { this.currentAccount = value; }
        }

        /// <summary>
        /// True when the billing side offers a free trial to this machine: it offers none
        /// </summary>
        public static bool ShowTrialPopup(int appId, string serviceTag)
        {
            return false;
        }

        public bool CanCreateUser(string login)
        {
            return !string.IsNullOrWhiteSpace(login) && CloudAccountStore.Find(login.Trim()) == null;
        }

        /// <summary>
        /// Creates the account (name, password, form fields) with this machine bound to it; false if the name is taken
        /// </summary>
        public bool UpdateAccount(OLAccount account, OLAccountSettings settings)
        {
            return Create(new CloudAccount { Login = account.Login, Password = account.PassWord, PurchaseId = settings.CleverBridgeRefID }, account, settings);
        }

        /// <summary>
        /// Creates a trial account: only when the billing side offers a trial to this machine, which it does not
        /// </summary>
        public bool CreateTrialCloudAccount(ref OLAccount account, OLAccountSettings settings)
        {
            return false;
        }

        // Creates the account in the store with this machine bound to it; false if the name is taken.
        private static bool Create(CloudAccount cloudAccount, OLAccount account, OLAccountSettings settings)
        {
            CopySettings(settings, cloudAccount);
            var machine = new CloudMachine { MachineAuth = NewAuth(), ServiceTag = settings.servicetag, LicenseCode = settings.licensekey };
            cloudAccount.Machines.Add(machine);
            if (!CloudAccountStore.Create(cloudAccount))
            {
                return false;
            }

            account.MemberAuth = cloudAccount.MemberAuth;
            account.CurrentMachineAuth = machine.MachineAuth;
            return true;
        }

        public bool GetAllUserInformation(ref OLAccount account, ref OLAccountSettings settings)
        {
            var cloudAccount = CloudAccountStore.SignIn(account.Login, account.PassWord);
            if (cloudAccount == null)
            {
                return false;
            }

            settings.emailaddress = cloudAccount.Get("email");
            settings.firstname = cloudAccount.Get("firstname");
            settings.lastname = cloudAccount.Get("lastname");
            settings.country = cloudAccount.Get("country");
            settings.address1 = cloudAccount.Get("address1");
            settings.address2 = cloudAccount.Get("address2");
            settings.city = cloudAccount.Get("city");
            settings.state = cloudAccount.Get("state");
            settings.postal = cloudAccount.Get("postal");
            settings.homenumber = cloudAccount.Get("homenumber");
            settings.businessphone = cloudAccount.Get("businessphone");
            settings.cellphone = cloudAccount.Get("cellphone");
            return true;
        }

        public bool UpdateAllUserInformation(OLAccount account, OLAccountSettings settings)
        {
            return CloudAccountStore.SignIn(account.Login, account.PassWord) != null
                && CloudAccountStore.Update(account.Login, a => CopySettings(settings, a));
        }

        /// <summary>
        /// Adds this machine (service tag) to the signed-in account and gives its machine auth
        /// </summary>
        public bool CreateMachineAuth(string serviceTag, ref string machineAuth)
        {
            var cloudAccount = SignedInAccount();
            if (cloudAccount == null)
            {
                return false;
            }

            string auth = NewAuth();
            if (!CloudAccountStore.Update(cloudAccount.Login, a => a.Machines.Add(new CloudMachine { MachineAuth = auth, ServiceTag = serviceTag })))
            {
                return false;
            }

            machineAuth = auth;
            return true;
        }

        public bool UpdateLicenseKey(OLAccountSettings settings)
        {
            var cloudAccount = SignedInAccount();
            return cloudAccount != null && cloudAccount.Machines.Any(m => m.ServiceTag == settings.servicetag)
                && CloudAccountStore.Update(cloudAccount.Login, a => a.Machines.Where(m => m.ServiceTag == settings.servicetag).ToList().ForEach(m => m.LicenseCode = settings.licensekey));
        }

        /// <summary>
        /// True when this machine is bound to the signed-in account; gives no storage (the billing records decide that)
        /// </summary>
        public bool SetMachinePlan(string serviceTag, string productId, string key1, string option, bool isPremium, bool isActive)
        {
            var cloudAccount = SignedInAccount();
            return cloudAccount != null && cloudAccount.Machines.Any(m => m.ServiceTag == serviceTag);
        }

        public bool MachineHaveACloudAccount(string serviceTag, ref bool haveAccount)
        {
            haveAccount = !string.IsNullOrEmpty(serviceTag)
                && CloudAccountStore.Load().Any(a => a.Machines.Any(m => m.ServiceTag == serviceTag && m.Archive == (int)OlArchiveEnum.OLArchiveFlag_no));
            return haveAccount;
        }

        /// <summary>
        /// Lists the signed-in account's machines, before moving the licence to this machine
        /// </summary>
        public bool DoMigrationAccount(out List<OLMachine> machines)
        {
            var cloudAccount = SignedInAccount();
            machines = cloudAccount == null ? new List<OLMachine>()
                : cloudAccount.Machines.Select(m => new OLMachine { MachineAuth = m.MachineAuth, LicenseCode = m.LicenseCode, Archive = m.Archive }).ToList();
            return machines.Count > 0;
        }

        /// <summary>
        /// Moves the licence to this machine: the other machines are archived, this one is bound with the licence key
        /// </summary>
        public bool LaunchMigration(OLAccountSettings settings, List<OLMachine> machines)
        {
            var cloudAccount = SignedInAccount();
            if (cloudAccount == null || string.IsNullOrEmpty(settings.servicetag))
            {
                return false;
            }

            string auth = NewAuth();
            bool done = CloudAccountStore.Update(cloudAccount.Login, a =>
            {
                a.Machines.ForEach(m => m.Archive = m.ServiceTag == settings.servicetag ? m.Archive : (int)OlArchiveEnum.OLArchiveFlag_yes);
                var machine = a.Machines.FirstOrDefault(m => m.ServiceTag == settings.servicetag);
                if (machine == null)
                {
                    machine = new CloudMachine { MachineAuth = auth, ServiceTag = settings.servicetag };
                    a.Machines.Add(machine);
                }

                machine.Archive = (int)OlArchiveEnum.OLArchiveFlag_no;
                machine.LicenseCode = settings.licensekey;
                auth = machine.MachineAuth;
            });
            if (done && WorkContext.Instance != null)
            {
                WorkContext.Instance.ContextSettings["OLMachineID"] = auth;
            }

            return done;
        }

        /// <summary>
        /// Reads the signed-in account (context OLLogin / OLPassword) into CurrentAccount, with its storage state
        /// </summary>
        public void RefreshCurrentAccountInfoExtended(bool force)
        {
            var cloudAccount = SignedInAccount();
            if (cloudAccount == null)
            {
                this.CurrentAccount = new OLAccount { StatusFlags = UserStatusEnum.None };
                return;
            }

            string machineAuth = Context("OLMachineID");
            var machine = cloudAccount.Machines.FirstOrDefault(m => m.MachineAuth == machineAuth);
            this.CurrentAccount = new OLAccount
            {
                Login = cloudAccount.Login,
                PassWord = cloudAccount.Password,
                MemberAuth = cloudAccount.MemberAuth,
                CurrentMachineAuth = machineAuth,
                PurchaseId = cloudAccount.PurchaseId,
                SubscriptionId = cloudAccount.SubscriptionId,
                expireTime = cloudAccount.ExpireTime,
                AccountIsMigrated = machine != null && machine.Archive != (int)OlArchiveEnum.OLArchiveFlag_no,
                StorageSize = cloudAccount.StorageSize,
                StorageUsed = OLBackupServiceManager.StoreSize()
            };
            this.CurrentAccount.StatusFlags = this.CurrentAccount.StorageUsed >= cloudAccount.StorageSize ? UserStatusEnum.OL_US_MY_DATA_IS_FILLED_UP : UserStatusEnum.Member;
        }

        public bool ServerIsReadyToUse()
        {
            return true;
        }

        public bool WebPortalIsReadyToUse()
        {
            return !string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["OnlineBackupPortal"]);
        }

        /// <summary>
        /// Protects the account and proxy credentials for the OnlineCDP profile: "user|password|proxyuser:proxypassword"
        /// </summary>
        public bool SetSECParameters(string user, string password, string proxyUser, string proxyPassword, ref string result)
        {
            result = Protect(user) + "|" + Protect(password) + "|" + (string.IsNullOrEmpty(proxyUser) ? string.Empty : Protect(proxyUser + ":" + proxyPassword));
            return true;
        }

        /// <summary>
        /// Reads back what SetSECParameters protected: "user:password", and the proxy "user:password" in the message
        /// </summary>
        public bool GetSECParameters(string user, string password, string proxy, ref string dataPass, ref string message)
        {
            try
            {
                dataPass = Unprotect(user) + ":" + Unprotect(password);
                message = string.IsNullOrEmpty(proxy) ? string.Empty : Unprotect(proxy);
                return true;
            }
            catch (Exception e)
            {
                message = e.Message;
                return false;
            }
        }

        public void StartDeleteFile(object item)
        {
            this.StartDeleteFileAndFolderCollection(new List<object> { item });
        }

        /// <summary>
        /// Deletes the files and folders from the cloud store, reporting progress, then the items that failed
        /// </summary>
        public void StartDeleteFileAndFolderCollection(List<object> items)
        {
            var failed = new List<object>();
            bool notFound = false;
            for (int i = 0; i < items.Count; i++)
            {
                string path = OLBackupServiceManager.StorePath(ItemPath(items[i]));
                if (this.OnNotifyDeleteFileProgressInfo != null)
                {
                    this.OnNotifyDeleteFileProgressInfo(i * 100 / items.Count, path);
                }

                try
                {
                    if (Directory.Exists(path))
                    {
                        Directory.Delete(path, true);
                    }
                    else if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                    else
                    {
                        notFound = true;
                        failed.Add(items[i]);
                    }
                }
                catch (Exception)
                {
                    failed.Add(items[i]);
                }
            }

            if (this.OnDeleteEnd != null)
            {
                var code = failed.Count == 0 ? DeleteReasonCodeError.NoError
                    : (notFound && failed.Count == items.Count ? DeleteReasonCodeError.ErrorNotFound : DeleteReasonCodeError.ErrorProcess);
                this.OnDeleteEnd(failed, code);
            }
        }

        /// <summary>
        /// The path of an item to delete: a saved version's copy (BackupPath) or file, a file, a folder, a path
        /// </summary>
        private static string ItemPath(object item)
        {
            var copy = item == null ? null : item.GetType().GetProperty("BackupPath");
            string copyPath = copy == null ? null : copy.GetValue(item, null) as string;
            if (!string.IsNullOrEmpty(copyPath))
            {
                return copyPath;
            }

            var version = item as IFileVersion;
            item = version != null ? version.File : item;
            var folder = item as IFolder;
            var file = item as IFile;
            var info = item as FileSystemInfo;
            if (folder != null)
            {
                return folder.FullPath;
            }

            if (file != null)
            {
                return file.ParentFolder == null ? file.Name : Path.Combine(file.ParentFolder.FullPath, file.Name);
            }

            return info != null ? info.FullName : Convert.ToString(item);
        }

        private static CloudAccount SignedInAccount()
        {
            return CloudAccountStore.SignIn(Context("OLLogin"), Context("OLPassword"));
        }

        private static string Context(string key)
        {
            string value = null;
            if (WorkContext.Instance != null && WorkContext.Instance.ContextSettings != null)
            {
                WorkContext.Instance.ContextSettings.TryGetValue(key, out value);
            }

            return value;
        }

        private static void CopySettings(OLAccountSettings settings, CloudAccount account)
        {
            account.Set("email", settings.emailaddress);
            account.Set("firstname", settings.firstname);
            account.Set("lastname", settings.lastname);
            account.Set("country", settings.country);
            account.Set("address1", settings.address1);
            account.Set("address2", settings.address2);
            account.Set("city", settings.city);
            account.Set("state", settings.state);
            account.Set("postal", settings.postal);
            account.Set("homenumber", settings.homenumber);
            account.Set("businessphone", settings.businessphone);
            account.Set("cellphone", settings.cellphone);
        }

        private static string NewAuth()
        {
            return Guid.NewGuid().ToString("N");
        }

        private static string Protect(string value)
        {
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value ?? string.Empty), null, DataProtectionScope.CurrentUser));
        }

        private static string Unprotect(string value)
        {
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(value), null, DataProtectionScope.CurrentUser));
        }
    }
}
