/*
 * Exposes the cloud backup profile as bindable properties through one shared instance that is
 * created on first use. The private constructor loads the profile once through
 * CloudProfileManagement.LoadProfileInfo. Every property except FolderInfo reads and writes that
 * loaded object directly and raises a change notification on each set. No member of this class
 * writes the profile back.
 */
namespace WeldeVia.Implementation.Backup.CloudBackup
{
    using global::System.Collections.Generic;
    using global::System.Linq;

    using eu_me_UserControlWPF.Core;

    using STUICore.Backup.Cdp;
    using STUICore.Backup.Cloud;
    using STUIMvvmCommon.ViewModel;

    public class CloudBackupConfigurationViewModel : ViewModelBase
    {
        #region Singleton

        private static CloudBackupConfigurationViewModel _instance = null;

        public static CloudBackupConfigurationViewModel GetInstance
        {
            get
            {
                // The first read builds the instance and loads the profile; later reads return
                // that same object, since _instance is never reset here.
                if (_instance == null)
                    _instance = new CloudBackupConfigurationViewModel();

                return _instance;
            }
        }

        #endregion

        private STUICore.Backup.Cloud.CloudProfileInfo CurrentCloudProfileInfo;

        private CloudBackupConfigurationViewModel()
        {
            this.CurrentCloudProfileInfo = STUICore.Backup.Cloud.CloudProfileManagement.LoadProfileInfo();
        }

        public bool ReloadConfigurationFile()
        {
            var retVal = false;

            return retVal;
        }

        public string UserName
        {
            get { return this.CurrentCloudProfileInfo.UserName; }
            // Setters raise a notification even when the new value equals the old one.
            set
            {
                 this.CurrentCloudProfileInfo.UserName = value; 
                 OnPropertyChanged("UserName"); 
            }
        }

        public bool bUseProxy
        {
            // The profile stores this flag as text: only the exact string "1" reads as true, and
            // "0", null or any other text reads as false; setting writes "1" or "0".
            get { return this.CurrentCloudProfileInfo.UseProxy == "1"; }
            set
            {
                this.CurrentCloudProfileInfo.UseProxy = value ? "1" : "0";
                OnPropertyChanged("bUseProxy");
            }
        }

        public string ProxyHost
        {
            get { return this.CurrentCloudProfileInfo.ProxyHost; }
            set
            { 
                 this.CurrentCloudProfileInfo.ProxyHost = value; 
                 OnPropertyChanged("ProxyHost"); 
            }
        }

        public string ProxyPort
        {
            get { return this.CurrentCloudProfileInfo.ProxyPort; }
            set
            { 
                this.CurrentCloudProfileInfo.ProxyPort = value; 
                OnPropertyChanged("ProxyPort"); 
            }
        }

        public int VersionDelayOF
        {
            get { return this.CurrentCloudProfileInfo.VersionDelayOF; }
            set 
            { 
                this.CurrentCloudProfileInfo.VersionDelayOF = value;
                OnPropertyChanged("VersionDelayOF"); 
            }
        }

        public int VersionCount
        {
            get { return this.CurrentCloudProfileInfo.VersionCount; }
            set 
            { 
                this.CurrentCloudProfileInfo.VersionCount = value;
                OnPropertyChanged("VersionCount");
            }
        }

        /// <summary>
        /// A plain auto-property, separate from the profile's own FolderInfo that SelectionList
        /// reads.
        /// </summary>
        public List<global::System.IO.FileSystemInfo> FolderInfo { get; set; }

        public List<string> SelectionList
        {
            get 
            {
                // Builds a new list of full paths from the profile's FolderInfo on every read; no
                // notification is raised for it, so bindings only see changes when they read it
                // again.
                var ToReturnList = CurrentCloudProfileInfo.FolderInfo.Select(x => x.FullName).ToList();
                return ToReturnList;
            }
        }

        public bool CloudBackupEnabled
        {
            get { return this.CurrentCloudProfileInfo.CloudBackupEnabled; }
            set 
            { 
                this.CurrentCloudProfileInfo.CloudBackupEnabled = value;
                OnPropertyChanged("CloudBackupEnabled");
            }
        }
    }
}
