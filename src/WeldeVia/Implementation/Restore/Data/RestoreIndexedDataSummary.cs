/*
 * Manages the summary of file versions picked from the backup index before a data restore. The
 * selected versions live in the index manager's RestoreList, which the search view model fills.
 * This class exposes them as a sorted, cached list of tree items, rebuilt only after a command
 * sets updateRequired and the list is read again. Commands reopen the search view to add files,
 * drop checked items, clear everything, go back to the restore menu or home, or continue to
 * restore settings with a FileRestorationProfile built from the selection.
 */
using STCommonData.BackupManagement;
using STDataManagementLogic.ViewModels;
using STUIMvvmCommon.View;
using ViewBase = STUIMvvmCommon.View.ViewBase;
using STUIMvvmCommon.ViewModel;
using STUIComponents.SelectiveRecovery;
using STUIViews.Restore.DataRestore;
using STUIComponents.DataRestore;
using STUICore.Core;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using STUIViews;
using TranslateFrmk;

namespace WeldeVia.Implementation.Restore.Data
{
    public class RestoreIndexedDataSummary : ViewModelBase
    {
      /// <summary>
      /// Search view model shared with the index view; AddFiles shows this same instance again.
      /// </summary>
      private IndexContentViewModel searchVm = null;
      private VMDataIndexManager viewModelIndexManagement;
      /// <summary>
      /// Placeholder used as the single list entry when no version is selected.
      /// </summary>
      private readonly VMNoFile noFile = new VMNoFile();
      private List<MVVMTreeViewItemBase> restoreList;
      /// <summary>
      /// Dirty flag for the RestoreList cache; it starts true so the first read builds the list.
      /// </summary>
      private bool updateRequired = true;
      private ContentViewModel.WindowFrom _vmWindow;
      /// <summary>
      /// The search view model gets the file-name filter, and its index manager is adopted so both
      /// views work on the same RestoreList.
      /// </summary>
      public RestoreIndexedDataSummary(string filterFileName)
      {
          ValidateContentSelectionCommand = new DelegateCommand<object>(ValidateContentSelection, OnCanValidateContentSelection);
          AddFilesCommand = new DelegateCommand<object>(
              AddFiles,
              OnCanAddFiles);
          RemoveFilesCommand = new DelegateCommand<object>(RemoveFiles, OnCanRemoveFiles);
          ClearSelectionCommand = new DelegateCommand<object>(ClearSelection, OnCanClearSelection);
          OpenBackCommand = new DelegateCommand<object>(OpenBack, OnCanOpenBack);
          GoBackCommand = new DelegateCommand<object>(GoBack, OnCanGoBack);

          searchVm = new IndexContentViewModel(filterFileName);
          searchVm.Caller = this;
          VMIndexManagement = searchVm.VMIndexManagement;
      }

        private RestoreIndexedDataSummary()
        {
            ValidateContentSelectionCommand = new DelegateCommand<object>(ValidateContentSelection, OnCanValidateContentSelection);
            AddFilesCommand = new DelegateCommand<object>(
                AddFiles,
                OnCanAddFiles);
            RemoveFilesCommand = new DelegateCommand<object>(RemoveFiles, OnCanRemoveFiles);
            ClearSelectionCommand = new DelegateCommand<object>(ClearSelection, OnCanClearSelection);
            OpenBackCommand = new DelegateCommand<object>(OpenBack, OnCanOpenBack);
            GoBackCommand = new DelegateCommand<object>(GoBack, OnCanGoBack);
            InitSearchVM();
        }

        #region Command implementations
        public ICommand ValidateContentSelectionCommand { get; private set; }
        public ICommand AddFilesCommand { get; private set; }
        public ICommand RemoveFilesCommand { get; private set; }
        public ICommand ClearSelectionCommand { get; private set; }
        public ICommand OpenBackCommand { get; private set; }
        public ICommand GoBackCommand { get; private set; }

        /// <summary>
        /// Setting the manager raises a change only for this property and does not mark the cached
        /// list stale, so InitSearchVM and AssignSearchVM set updateRequired themselves.
        /// </summary>
        public VMDataIndexManager VMIndexManagement
        {
            get { return viewModelIndexManagement; }
            set
            {
                viewModelIndexManagement = value;
                OnPropertyChanged("VMIndexManagement");
            }
        }

        public List<MVVMTreeViewItemBase> RestoreList
        {
            get
            {
                // Without the flag, the same wrapper objects are returned, so the IsSelected
                // values that RemoveFiles reads survive between reads.
                if (updateRequired)
                {
                    // Orders by full path ascending, then by modification time descending. For
                    // example, \docs\a.txt comes before \docs\b.txt, and within a.txt the newest
                    // version is listed first.
                    var sortedList = from x in VMIndexManagement.RestoreList.AsParallel()
                                     orderby global::System.IO.Path.Combine(x.File.ParentFolder.FullPath, x.File.Name) ascending, 
                                     x.ModificationDateTime
                                        descending
                                     select x;

                    restoreList = new List<MVVMTreeViewItemBase>();
                    foreach (var version in sortedList)
                    {
                        // Each rebuild wraps every version in a new tree item, so selection marks
                        // on the previous wrappers are dropped.
                        VMFileVersionTreeViewItem restoreItem = new VMFileVersionTreeViewItem
                        {
                            Version = version
                        };

                        restoreList.Add(restoreItem);
                    }

                    // An empty selection yields one placeholder item instead of an empty list.
                    if (restoreList.Count == 0)
                    {
                        restoreList.Add(noFile);
                    }

                    updateRequired = false;
                }
                return restoreList;
            }
        }
        #endregion

        #region RelayCommands implementations
        /// <summary>
        /// The summary is marked stale, so it is rebuilt from the possibly extended RestoreList
        /// when it is read after returning.
        /// </summary>
        public void AddFiles(object o)
        {
            updateRequired = true;
            searchVm.Caller = this;
           
            DataIndexRestoreContentView dataIndexRestoreContentView = new DataIndexRestoreContentView();
            dataIndexRestoreContentView.VM = searchVm;
            ViewBase.ChangeMainView(dataIndexRestoreContentView, true);
        }

        /// <summary>
        /// Initializes the search vm
        /// </summary>
        public void InitSearchVM()
        {
            // Swaps in an unfiltered search view model and its manager. updateRequired is set
            // before the notification, so bound views that reread the list get a rebuilt one.
            searchVm = new IndexContentViewModel();
            searchVm.Caller = this;
            VMIndexManagement = searchVm.VMIndexManagement;

            updateRequired = true;
            OnPropertyChanged("RestoreList");
        }

        /// <summary>
        /// Assign an existing search vm
        /// </summary>
        public void AssignSearchVM(IndexContentViewModel search)
        {
            searchVm = search;
            VMIndexManagement = searchVm.VMIndexManagement;

            updateRequired = true;
            OnPropertyChanged("RestoreList");
        }

        private static void OpenBack(object o)
        {
            STUIViews.Home home = new STUIViews.Home();
            home.VM = new HomeViewModel();
            ViewBase.ChangeMainView(home, true);
        }
 
        #endregion

        #region RelayCommands enabled
        private static bool OnCanValidateContentSelection(object o)
        {
            return true;
        }
        private static bool OnCanAddFiles(object o)
        {
            return true;
        }
        private static bool OnCanRemoveFiles(object o)
        {
            return true;
        }
        private static bool OnCanClearSelection(object o)
        {
            return true;
        }

        private static bool OnCanGoBack(object o)
        {
            return true;
        }
        private static bool OnCanOpenBack(object o)
        {
            return true;
        }
        #endregion

        private void ValidateContentSelection(object o)
        {
            // The profile gets the manager's own list, not the display list, so the placeholder
            // never reaches the settings view.
            FileRestorationProfile fileRestorationProfile = new FileRestorationProfile();
            fileRestorationProfile.VersionsToRestore = VMIndexManagement.RestoreList;

            bool hasSelection = true;

            // With nothing selected, the IDS_REST_021 message is shown and the view stays put.
            if (fileRestorationProfile.VersionsToRestore.Count() == 0)
            {
                hasSelection = false;
            }

            if (hasSelection)
             {
                updateRequired = true;
                DataRestoreSettings DataRestoreSettings = new DataRestoreSettings();
                DataRestoreSettings.VM = new DataRestoreSettingsViewModel(fileRestorationProfile);
                ViewBase.ChangeMainView(DataRestoreSettings, true);
            }
            else
            {
                ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_REST_021"), STUIMvvmCommon.Service.MessageBoxButton.OK, null);
            }
        }

        private void RemoveFiles(object o)
        {
            // The guard checks the underlying list, because the display list always has at least
            // one item, the placeholder.
            if (VMIndexManagement.RestoreList.Count > 0)
            {
                // Versions of the checked display items go into a set, so RemoveAll tests each
                // underlying entry with a hash lookup. Removing two of five versions leaves three
                // and forces a rebuild.
                HashSet<IFileVersion> listToRemove = new HashSet<IFileVersion>(
                               from x in RestoreList
                               where x.IsSelected == true
                               select (x as VMFileVersionTreeViewItem).Version);

                VMIndexManagement.RestoreList.RemoveAll(x => listToRemove.Contains(x));
                updateRequired = true;
             
                OnPropertyChanged("RestoreList");
            }
        }

        private void ClearSelection(object o)
        {
            updateRequired = true;
            // Clearing is delegated to the index manager; the cache is rebuilt from whatever
            // RestoreList then holds.
            VMIndexManagement.StartClearRestoreList();
            OnPropertyChanged("RestoreList");
        }

        private void GoBack(object o)
        {
            ClearSelection(null);
            RestoreMainViewModel restoreMainViewModel = new RestoreMainViewModel();

            STUIViews.Restore.RestoreMain restoreMain = new STUIViews.Restore.RestoreMain();
            restoreMain.VM = restoreMainViewModel;
            // The restore menu becomes the main view and its feature index is set to 1. Only then
            // is the data-restore sub view installed with a fresh DataRestoreMainViewModel.
            ViewBase.ChangeMainView(restoreMain, false);
            restoreMainViewModel.SelectedFeatureIndex = 1;

            DataRestoreMain dataRestoreMain = new DataRestoreMain();
            dataRestoreMain.VM = new DataRestoreMainViewModel();
            ViewBase.ChangeSubView(dataRestoreMain, true);
        }
    }
}
