/*
 * Edits the CDP settings of the stored cloud profile: the version count, an optional temporary
 * folder and a 168-slot weekly hour grid. The constructor loads and clones the profile, then
 * derives the view state from it. The grid is rotated by one day on load and rotated back in
 * Validate before saving. Validate saves the profile, copies the version count into the pulse info
 * and returns to the cloud backup main view, while Cancel returns there without saving.
 */
using System;
using System.Configuration;
using System.Windows.Input;
using System.Windows.Forms;
using STUICore.Backup.Cloud;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using STUIViews.Backup.CloudBackup;
namespace WeldeVia.Implementation.Backup.CloudBackup.CDP
{
    public class CloudBackupCDPSettingsViewModel : ViewModelBase
    {
        /// <summary>
        /// Fixed choices offered for the version count; the selected value is read from and written
        /// to the profile's VersionCount, not stored here.
        /// </summary>
        private readonly int[] _versionCountList = new[] { 1, 3, 7, 16, 28, 32 };
        /// <summary>
        /// One flag per hour of the week (24 × 7 = 168), in view order, which is the profile's
        /// order shifted by one day (see InitFlags).
        /// </summary>
        private bool[] _blockOutFlags;
        public CloudBackupCDPSettingsViewModel()
        {
            // InitRender and InitFlags both read CurrentCloudProfileInfo, so it must be assigned
            // before they run.
            CurrentCloudProfileInfo = CloudProfileManagement.LoadProfileInfo().Clone() as CloudProfileInfo;
            InitCommand();
            InitRender();
            InitFlags();
        }
        public ICommand ValidateCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public ICommand FolderSelectCommand { get; private set; }
        public bool BEnableTemporaryFolder { get; set; }
        public CloudProfileInfo CurrentCloudProfileInfo { get; private set; }
        public int DelaysBetweenVersions { get; private set; }

        public bool[] BlockOutFlags
        {
            get
            {
                return _blockOutFlags;
            }
            set
            {
                _blockOutFlags = value;
                OnPropertyChanged("BlockOutFlags");
            }
        }

        public int[] VersionCountList
        {
            get { return _versionCountList; }
        }

        public int VersionCountSelectedItem
        {
            get { return CurrentCloudProfileInfo.VersionCount; }
            set
            {
                // Writes straight into the working profile; it reaches storage and the pulse info
                // only when Validate runs.
                CurrentCloudProfileInfo.VersionCount = value;
                OnPropertyChanged("VersionCountSelectedItem");
            }
        }

        private static bool OnCanCancel(object o)
        {
            return true;
        }

        private static bool OnCanValidate(object o)
        {
            return true;
        }
        private static bool OnCanFolderSelect(object o)
        {
            return true;
        }

        private void InitCommand()
        {
            ValidateCommand = new DelegateCommand<object>(Validate, OnCanValidate);
            CancelCommand = new DelegateCommand<object>(Cancel, OnCanCancel);
            FolderSelectCommand = new DelegateCommand<object>(FolderSelect, OnCanFolderSelect);
        }
        private void InitRender()
        {
            var delaysBetweenVersions = ConfigurationManager.AppSettings["DelaysBetweenVersions"];
            string[] temp = delaysBetweenVersions.Split(';');
            // Counts separators as parts minus one: a value "a;b;c" splits into 3 parts, giving 2.
            DelaysBetweenVersions = temp.Length - 1;
            // The checkbox starts checked only when the profile already has a temp folder path.
            BEnableTemporaryFolder = !string.IsNullOrEmpty(CurrentCloudProfileInfo.TempFolderPath);
        }
        private void InitFlags()
        {
            BlockOutFlags = new bool[24 * 7];
            // A shorter grid is replaced by 168 false entries so that the index loops below stay
            // in range; any hours it held are dropped.
            if (CurrentCloudProfileInfo.hours.Length < (24 * 7))
            {
                CurrentCloudProfileInfo.hours = new bool[24 * 7];
            }
            // Rotates by one day: profile hours 0–23 go to view slots 144–167, and profile hours
            // 24–167 go to slots 0–143, so profile hour 24 becomes slot 0.
            for (int i = 0; i < 24; i++)
            {
                BlockOutFlags[i + 24 * 6] = CurrentCloudProfileInfo.hours[i];
            }
            for (int i = 24; i < 24 * 7; i++)
            {
                BlockOutFlags[i - 24] = CurrentCloudProfileInfo.hours[i];
            }
        }

        private void Cancel(object o)
        {
            // Leaves without saving; edits made on this view's profile are not written to storage.
            var backupMainView = new CloudBackupMainView();
            backupMainView.VM = new CloudBackupMainViewModel();
            ViewBase.ChangeSubView(backupMainView, true);
        }

        private void Validate(object o)
        {
            // An unchecked box clears any chosen path, so the saved profile has no temp folder.
            if (!BEnableTemporaryFolder)
            {
                CurrentCloudProfileInfo.TempFolderPath = string.Empty;
            }

            int i;
            // Inverse of InitFlags: view slots 0–143 return to profile hours 24–167, and slots
            // 144–167 return to hours 0–23, e.g. slot 144 goes back to hour 0.
            for (i = 0; i < 24 * 6; i++)
            {
                CurrentCloudProfileInfo.hours[24 + i] = BlockOutFlags[i];
            }
            for (i = 24 * 6; i < 24 * 7; i++)
            {
                CurrentCloudProfileInfo.hours[i - 24 * 6] = BlockOutFlags[i];
            }

            // The profile is updated and then saved; the pulse info then receives the same
            // VersionCount so both stores agree.
            CloudProfileManagement.UpdateProfileInfo(CurrentCloudProfileInfo);
            //保存profileInfo信息
            CloudProfileManagement.SaveProfileInfo(CurrentCloudProfileInfo);

            STUICore.Pulse.PulseXmlManager.GetInstance().PulseInfo.CloudCdpVersionCount = CurrentCloudProfileInfo.VersionCount;
            STUICore.Pulse.PulseXmlManager.GetInstance().SavePulseInfo();
            var backupMainView = new CloudBackupMainView();
            backupMainView.VM = new CloudBackupMainViewModel();
            ViewBase.ChangeSubView(backupMainView, true);
        }

        private void FolderSelect(object o)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                dlg.ShowNewFolderButton = true;
                DialogResult dr = dlg.ShowDialog();
                // OK and Yes both count as acceptance; any other result leaves the path unchanged.
                if (dr == global::System.Windows.Forms.DialogResult.Yes || dr == global::System.Windows.Forms.DialogResult.OK)
                {
                    CurrentCloudProfileInfo.TempFolderPath = dlg.SelectedPath;
                }
            }
        }
    }
}
