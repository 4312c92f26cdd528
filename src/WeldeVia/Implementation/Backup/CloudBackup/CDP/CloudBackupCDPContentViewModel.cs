/*
 * Drives the backup-options step of continuous cloud backup: the constructors call Init, which
 * locks the UI, queues a background refresh of the online account's free space, clones the stored
 * cloud profile, wires the commands and seeds WorkContext settings with exclusion, profile and
 * preselection paths. Validate takes the tree view passed as command parameter and stores its
 * selected items in the cloned profile. It then saves the profile, clears the profile context
 * keys, unlocks the UI and navigates back. Cancel clears the same keys and opens a fresh main
 * view. UpdatePulse sums sizes and per-library counts of selected files into the pulse info.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using STCommonData.Context;
using STUICore;
using STUICore.Core;
using STUICore.Logging;
using STUIMvvmCommon.View;
using ViewBase = STUIMvvmCommon.View.ViewBase;
using STUIMvvmCommon.ViewModel;
using STUIViews.Backup.CloudBackup;
using Directory=System.IO.Directory;

using STUICore.Backup.Cloud;
using STUIComponents.DataBackup;
using System.Threading;
using STOLIndexManagement;
using eu_me_UserControlWPF.Core;

using System.Collections.Generic;
using STUIMvvmCommon.Service;
using TranslateFrmk;
using eu_me_Class_Lib.IViewModel;
using STUICore.Pulse;

namespace WeldeVia.Implementation.Backup.CloudBackup.CDP
{
    /// <summary>
    /// Viewmodel for the content of the right pane after "Continue to step 3 : Backup options"
    /// Validate / Cancel
    /// Selection / Additional file types / box files, etc
    /// </summary>
    public class CloudBackupCDPContentViewModel : ViewModelBase
    {
        #region members

        /// <summary>
        /// View shown again after a successful Validate; null when the parameterless constructor is
        /// used, in which case Validate builds a new CloudBackupMainView instead.
        /// </summary>
        private readonly ViewBase backToView;
        /// <summary>
        /// Files whose full path is 260 characters or longer are skipped by UpdatePulse before
        /// FileInfo is created for them.
        /// </summary>
        private const int MAX_PATH = 260;
        #endregion

        #region constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="targetBackView"></param>
        public CloudBackupCDPContentViewModel(ViewBase targetBackView)
        {
            backToView = targetBackView;
            Init();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public CloudBackupCDPContentViewModel()
        {
            backToView = null; //Couldn't load previous view
            Init();
        }

        #endregion

        #region properties

        /// <summary>
        /// Both commands are assigned in Init.
        /// </summary>
        public ICommand ValidateCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand DoDefaultSelectionCommand { get; private set; }

        /// <summary>
        ///  Online cloud data info
        /// </summary>
        public OnlineDataStorageInfo PrsterDataInfo { get; private set; }

        /// <summary>
        /// Besides feeding the property below, this field is the reentrancy guard for
        /// UpdateToolTipInfo: it is checked and set under SyncLock, so a second refresh returns at
        /// once while one is running.
        /// </summary>
        private bool updatingAccountInformation;
        public bool UpdatingAccountInformation {
            get { return updatingAccountInformation; }
            set
            {
                updatingAccountInformation = value;
                OnPropertyChanged("UpdatingAccountInformation");
            }
        }

        /// <summary>
        /// Written from the thread-pool refresh in UpdateToolTipInfo; change notification is raised
        /// only when the value actually differs.
        /// </summary>
        private ulong userStorageAvailabeSpace;
        public ulong UserStorageAvailabeSpace {
            get { return userStorageAvailabeSpace; }
            set
            {
                if (userStorageAvailabeSpace!=value)
                {
                    userStorageAvailabeSpace = value;
                    OnPropertyChanged("UserStorageAvailabeSpace");
                }
            }
        }

        /// <summary>
        /// Set to true by DoDefaultSelection; nothing in this class sets it back to false.
        /// </summary>
        private bool isDoDefaultSelection;
        public bool IsDoDefaultSelection {
            get { return isDoDefaultSelection; }
            set
            {
                if (isDoDefaultSelection != value)
                {
                    isDoDefaultSelection = value;
                    OnPropertyChanged("IsDoDefaultSelection");
                }
            }
        }

        /// <summary>
        /// Current selection
        /// </summary>
        public List<string> CurrentSelection
        {
            // Reads from the cloned profile; Validate raises the change notification for this name
            // after assigning FolderInfo so bindings read it again.
            get { return CurrentCloudProfileInfo.SelectionList; }
        }

        /// <summary>
        /// Filled in Init with two entries, the letter paths of the recovery partition and of the
        /// recovery image partition.
        /// </summary>
        private List<string> additionalExclusions;
        /// <summary>
        /// AdditionalExclusions
        /// </summary>
        public List<string> AdditionalExclusions
        {
            get { return additionalExclusions; }
            set
            {
                additionalExclusions = value;
                OnPropertyChanged("AdditionalExclusions");
            }
        }

        /// <summary>
        /// Current backup options
        /// </summary>
        public CloudProfileInfo CurrentCloudProfileInfo { get; private set; }

        #endregion

        #region commands
        /// <summary>
        /// Decides if the current value can be cancel or not
        /// Cancel always authorized
        /// </summary>
        /// <param name="o">Object in param</param>
        /// <returns>True</returns>
        private static bool OnCanCancel(object o)
        {
            return true;
        }

        /// <summary>
        /// Decides if the current value can be validate or not
        /// Validate always authorized
        /// </summary>
        /// <param name="o">Object in param</param>
        /// <returns>True</returns>
        private static bool OnCanValidate(object o)
        {
            return true;
        }

        /// <summary>
        /// Actions performed when cancelling : Navigate back to previous view, and doing some clean up
        /// </summary>
        /// <param name="o">Object in param</param>
        private static void Cancel(object o)
        {
            // The lock taken in Init is released first. Because the method is static it cannot
            // reach backToView, so it always returns to a new main view. The ExcludeFilePath and
            // BasePreselectFilePath keys set by Init are left in place.
            ViewBase.UnLockUI();
            //Forget theses values
            CloudBackupMainView mainView;
            WorkContext.Instance.ContextSettings.Remove("ProfileFilePath");
            WorkContext.Instance.ContextSettings.Remove("ProfileName");
            WorkContext.Instance.ContextSettings.Remove("PreselectTag");

            mainView = new CloudBackupMainView {VM = new CloudBackupMainViewModel()};
            ViewBase.ChangeSubView(mainView, true);
        }

        #endregion

        #region methods

        /// <summary>
        /// Init  viewmodel
        /// </summary>
        private void Init()
        {
            // The UI stays locked until Validate succeeds or Cancel runs; both call UnLockUI.
            ViewBase.LockUI(true);

            // The account refresh runs on a pool thread, so it may still be running, or not yet
            // started, when the constructor returns.
            ThreadPool.QueueUserWorkItem(UpdateToolTipInfo);
            // Working on a clone keeps edits off the instance returned by LoadProfileInfo until
            // Validate hands this copy to UpdateProfileInfo and SaveProfileInfo.
            CurrentCloudProfileInfo = (CloudProfileManagement.LoadProfileInfo()).Clone() as CloudProfileInfo;
            //Associating logic method
            ValidateCommand = new DelegateCommand<object>(Validate,OnCanValidate);
            CancelCommand = new DelegateCommand<object>(Cancel, OnCanCancel);
            DoDefaultSelectionCommand = new DelegateCommand<object>(DoDefaultSelection);
            var exclusionList = new List<string>()
                                    {
                                        SystemEnvironment.GetInstance().RecoveryPartition.GetLetterPath(),
                                        SystemEnvironment.GetInstance().RecoveryImagePartition.GetLetterPath()
                                    };
            foreach (string path in exclusionList)
            {
                UILoger.Log(string.Format("TreeView Drive Exclusion: {0}", path));
            }
            AdditionalExclusions = exclusionList;
            // These keys live in the shared WorkContext; ProfileName is fixed to profile.xml, and
            // any PreselectTag left from earlier is removed.
            WorkContext.Instance.ContextSettings["ExcludeFilePath"] = DataBackupHandler.GetExclusionsFilePath();
            WorkContext.Instance.ContextSettings["ProfileFilePath"] = CloudProfileManagement.GetProfilesFolderPath();
            WorkContext.Instance.ContextSettings["BasePreselectFilePath"] = DataBackupHandler.GetBasePreselectionFilePath();
            WorkContext.Instance.ContextSettings["ProfileName"] = "profile.xml";
            WorkContext.Instance.ContextSettings.Remove("PreselectTag");
        }
		/// <summary>
		/// Static, so one lock object serves every instance, while the flag it guards is per
		/// instance.
		/// </summary>
		private static readonly object SyncLock = new object();

        private void UpdateToolTipInfo(object state)
        {
            // Testing and setting the flag inside the lock keeps two concurrent calls from both
            // getting past this point.
            lock (SyncLock)
            {
                if(!updatingAccountInformation)
                    updatingAccountInformation = true;
                else
                {
                    return;
                }
            }

            // The field is already true here; going through the property raises the change
            // notification for bindings.
            UpdatingAccountInformation = true;
            // The account is queried only when InitContext returns true; otherwise PrsterDataInfo
            // and the available space keep their previous values (null and 0 on a new instance).
            if (CloudProfileManagement.InitContext())
            {
                var account = new OLAccountManager();
                account.RefreshCurrentAccountInfoExtended(false);
                PrsterDataInfo = STUICore.Core.OnlineDataStorageInfo.CopyTo(account.CurrentAccount);
                UserStorageAvailabeSpace = PrsterDataInfo.UserStorageAvailabeSpace;
            }
            // Notification goes out first, then the guard is released under the lock so a later
            // refresh can run.
            UpdatingAccountInformation = false;
            lock (SyncLock)
            {
                updatingAccountInformation =false;
            }
        }

        /// <summary>
        /// For each library in LibraryMSList, the file counts once if any entry's full name is a
        /// substring of its path; the counter is chosen by the library name. Example: file
        /// C:\Users\A\Pictures\x.jpg with a Pictures entry C:\Users\A\Pictures adds 1 to nbPic. A
        /// file matching several libraries is counted in each, and library names other than the
        /// four listed are ignored. Contains is an ordinal, case-sensitive comparison.
        /// </summary>
        private void CheckIfIsInLib(string file, ref long nbDoc, ref long nbPic, ref long nbMov,ref long nbMusic)
        {
            var libsList = NodeInformationHelper.GetInstance.LibraryMSList;
            foreach (var val in libsList)
            {
                var listOfIt = val.Value;
                var filesExists = listOfIt.FirstOrDefault(u => (file.Contains(u.FileInfo.FullName) ));

                // if the file is inside the folders of the library
                if (filesExists != null)
                {
                    switch (val.Key.Name)
                    {
                    case "Pictures":
                        nbPic++;
                        break;
                    case "Videos":
                        nbMov++;
                        break;
                    case "Documents":
                        nbDoc++;
                        break;
                    case "Music":
                        nbMusic++;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Totals every file reached from the given items: bytes in len, all counted files in
        /// nbFiles, plus per-library counts. The results are written to the pulse info and saved.
        /// </summary>
        private void UpdatePulse(List<FileSystemInfo> selectedItems)
        {
            long len = 0, nbFiles = 0, nbPic = 0, nbMov = 0, nbDoc = 0, nbMusic = 0;
            UILoger.Log("Go check libraries asshole !");

            foreach (var item in selectedItems)
            {
                try
                {

                    // A plain file is measured directly; a directory is expanded below.
                    if ((item.Attributes & FileAttributes.Directory) != FileAttributes.Directory)
                    {
                        if (item.FullName.Length >= MAX_PATH)
                            continue;

                        string fileTest = item.FullName;

                        // A file whose length cannot be read is skipped and counted nowhere, not
                        // even in nbFiles.
                        try
                        {
                            var tmpLen = new FileInfo(fileTest).Length;
                            len += tmpLen;
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                        CheckIfIsInLib(item.FullName, ref nbDoc, ref nbPic, ref nbMov, ref nbMusic);
                        nbFiles++;
                    }
                    else
                    {
                        // Recursive listing; if GetFiles throws (for example on one denied
                        // subfolder), the whole directory contributes nothing and the outer catch
                        // logs the message.
                        string[] subfiles = Directory.GetFiles(item.FullName, "*.*", SearchOption.AllDirectories);
                        foreach (string file in subfiles)
                        {
                            if (file.Length >= MAX_PATH)
                                continue;

                            string fileTest = file;

                            try
                            {
                                var tmpLen = new FileInfo(fileTest).Length;
                                len += tmpLen;
                            }
                            catch (Exception)
                            {
                                continue;
                            }
                            CheckIfIsInLib(file, ref nbDoc, ref nbPic, ref nbMov, ref nbMusic);
                            nbFiles++;
                        }
                    }
                }
                catch (Exception ex)
                {
                    UILoger.Log(ex.Message);
                }
            }
            UILoger.Log("NB PIC : " + nbPic);
            UILoger.Log("NB MOVIE : " + nbMov);
            UILoger.Log("NB DOC : " + nbDoc);
            UILoger.Log("NB MUSIC : " + nbMusic);

            // Totals go to the shared PulseXmlManager instance, and SavePulseInfo is called only
            // after all six values are set.
            PulseXmlManager.GetInstance().PulseInfo.CloudSize = len;
            PulseXmlManager.GetInstance().PulseInfo.CloudNbFiles = nbFiles;
            PulseXmlManager.GetInstance().PulseInfo.CloudNbDocs = nbDoc;
            PulseXmlManager.GetInstance().PulseInfo.CloudNbMovies = nbMov;
            PulseXmlManager.GetInstance().PulseInfo.CloudNbMusics = nbMusic;
            PulseXmlManager.GetInstance().PulseInfo.CloudNbPictures = nbPic;
            PulseXmlManager.GetInstance().SavePulseInfo();
        }

        /// <summary>
        /// Handles the validation of the selection
        /// </summary>
        private void Validate(object o)
        {
            // The command parameter must be the tree view's IItemViewModel; any other object, or
            // null, makes the selection invalid.
            var treeViewMS = o as IItemViewModel;
            bool valid = true;
            List<FileSystemInfo> selectedItems = null, partlySelectedItems = null;

            if (treeViewMS != null)
            {
                // The lists are filled through ref parameters.
                treeViewMS.GetSelectedItems(ref selectedItems, ref partlySelectedItems);

                // An empty selection is invalid and ends in the IDS_ERR_001 message box instead of
                // saving.
                if (selectedItems.Count == 0)
                {
                    valid = false;
                }
                if (valid)
                {
                    CurrentCloudProfileInfo.FolderInfo = selectedItems;
                    OnPropertyChanged("CurrentSelection");
                    if (selectedItems.Count > 0)
                    {
                        // Called only after the selection has been stored in the profile.
                        CloudProfileManagement.LaunchUpdateFileAttribute(selectedItems);
                    }
                }
            }
            else
            {
                valid = false;
            }

            if (valid)
            {
                // Order on success: unlock, update and save the profile, update pulse CDP
                // information, clear the context keys, then navigate.
                ViewBase.UnLockUI();
                CloudProfileManagement.UpdateProfileInfo(CurrentCloudProfileInfo);

                CloudProfileManagement.SaveProfileInfo(CurrentCloudProfileInfo);
                CloudProfileManagement.UpdatePulseCDPInformation();

                //Forget theses values
                WorkContext.Instance.ContextSettings.Remove("ProfileFilePath");
                WorkContext.Instance.ContextSettings.Remove("ProfileName");
                WorkContext.Instance.ContextSettings.Remove("PreselectTag");

                // Without a back view a new main view is built; otherwise the back view's data
                // context is refreshed when it is a ViewModelBase, and that same view is shown
                // again.
                if (backToView == null)
                {
                    //Couldn't load previous view
                    CloudBackupMainView mainView;
                    mainView = new CloudBackupMainView { VM = new CloudBackupMainViewModel() };
                    ViewBase.ChangeSubView(mainView, true);
                }
                else
                {
                    var viewmodel =  backToView.DataContext as ViewModelBase;
                    if(viewmodel!=null)
                        viewmodel.RefreshDataContent();
                    ViewBase.ChangeSubView(backToView, true);
                }


            }
            else
            {
                //Invalid selection
                ViewModelFactory.ShowMessageBox.Invoke(GenericTranslateManager.GetInstance().getValueByKey("IDS_ERR_001"),STUIMvvmCommon.Service.MessageBoxButton.OK,null);
            }
        }

        /// <summary>
        /// Restore the default user selection
        /// </summary>
        private void DoDefaultSelection(object o)
        {
            // The flag is raised before the tree view applies its default preselection; the tree
            // view object itself is passed back as the argument, and a parameter of any other type
            // does nothing.
            var treeViewMS = o as IItemViewModel;
            if(treeViewMS!=null)
            {
                IsDoDefaultSelection = true;
                treeViewMS.DoDefaultPreSelectionItem(o);
            }
        }

        #endregion
    }
}
