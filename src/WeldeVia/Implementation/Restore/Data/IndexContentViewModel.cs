/*
 * Backs the screen where the user picks indexed files to restore. Construction first prepares
 * shared context settings, drive information, the index database and a network watch, then builds
 * a new index manager, gives it the folders of the Windows libraries and requests a search. The
 * check commands keep a list of checked tree items, and that list alone decides EnableNextStep.
 * Validation sets a flag and asks the index manager for a restore list; the manager's later
 * RestoreList notification consumes the flag and switches to the restore summary view. ClearEvent
 * must be called to detach and stop the network watch.
 */
#region UsingDirectives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using STCommonData.Context;
using STCommonData.GenericPatterns;
using STUIComponents.SelectiveRecovery;
using STUIMvvmCommon.ViewModel;
using STUIViews;
using STUIViews.Restore;
using STUIViews.Restore.DataRestore;
using STDataManagementLogic.ViewModels;
using Proxies;

using WpfViewBase = STUIMvvmCommon.View.ViewBase;
using VmIndexItemType = STDataManagementLogic.ViewModels.SearchResultItemType;
using ContentItem = Proxies.ContentItem;
using STUICore.Logging;
using STUICore.Core;
using STUICore.Backup;
using STUICore.Backup.Cloud;
using STUICore.MonitorNetwork;
using STUICore.Backup.Cdp;
using TranslateFrmk;
using STUICore.Backup.DataBackup;
using STUICore;




#endregion UsingDirectives

namespace WeldeVia.Implementation.Restore.Data
{
    public class IndexContentViewModel : ViewModelBase
    {
        /// <summary>
        /// Replaced by a new instance on each StartSearchRequest call.
        /// </summary>
        private VMDataIndexManager viewModelIndexManagement = null;
        /// <summary>
        /// Maps the full path of each library file to the folder paths it contains; handed to the
        /// index manager before every search.
        /// </summary>
        private readonly Dictionary<string, List<string>> winLibList = new Dictionary<string, List<string>>();

        private Visibility showBrowseArchive;
        private Visibility showNetworkMsg;
        /// <summary>
        /// Set by ValidateContentSelection and reset by the first RestoreList notification after
        /// it, so only a restore list built by validation opens the summary.
        /// </summary>
        private bool startRestore;
        private string backLabel;
        private BrowseArchiveListViewModel archiveListVm;
        /// <summary>
        /// Items currently checked by the user; its count is the whole test behind EnableNextStep.
        /// </summary>
        private Collection<MVVMTreeViewItemBase> tmpSelectRestItem;
        private ViewModelBase caller = null;

        /// <summary>
        /// Subscribed only when a cloud context exists; CloseEvent sets it to null, so later
        /// network notifications do nothing.
        /// </summary>
        CheckNetworkStatus cns;
        /// <summary>
        /// Result of CloudProfileManagement.InitContext, read later on a pool thread by
        /// BgWorkerDoWork.
        /// </summary>
        bool hasCloudContext;

        #region Constructor

        /// <summary>
        /// Runs the search with no file name filter.
        /// </summary>
        public IndexContentViewModel()
        {
            cns = new CheckNetworkStatus();

            InitComponent();
            StartSearchRequest(string.Empty);
        }

        /// <summary>
        /// A null or empty filterOption behaves like the parameterless constructor.
        /// </summary>
        public IndexContentViewModel(string filterOption)
        {
            cns = new CheckNetworkStatus();

            InitComponent();
            StartSearchRequest(filterOption);
        }

        #endregion Constructor

        #region Properties

        public bool IsComingFromRestoreSummary { get; set; }

        public Visibility ShowBrowseArchive
        {
            get
            {
                return showBrowseArchive;
            }
            set
            {
                if (showBrowseArchive != value)
                {
                    showBrowseArchive = value;
                    OnPropertyChanged("ShowBrowseArchive");
                }
            }
        }

        /// <summary>
        /// Besides notifying, an actual change reloads the index manager and reruns the search on
        /// the UI dispatcher, skipped while the manager is null or busy.
        /// </summary>
        public Visibility ShowNetworkMsg
        {
            get
            {
                return showNetworkMsg;
            }
            set
            {
                if (showNetworkMsg != value)
                {
                    showNetworkMsg = value;
                    OnPropertyChanged("ShowNetworkMsg");

                    // Invoke is synchronous, so a change raised from the network checker waits for
                    // the reload; any failure is swallowed so it never reaches the caller.
                    try
                    {
                        if (VMIndexManagement != null && !VMIndexManagement.IsBusy)
                        {
                            if (MainDispatcher != null)
                            {
                                MainDispatcher.Invoke(new Action(() =>
                                    {
                                        VMIndexManagement.ReloadIndexManager();
                                        VMIndexManagement.SearchRoot.RequestSearch();
                                    }));
                            }
                            else
                            {
                                // Used only when MainDispatcher is null.
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        VMIndexManagement.ReloadIndexManager();
                                        VMIndexManagement.SearchRoot.RequestSearch();
                                    }));
                            }
                        }

                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Raises a change even when the same instance is assigned again.
        /// </summary>
        public VMDataIndexManager VMIndexManagement
        {
            get
            {
                return viewModelIndexManagement;
            }
            set
            {
                viewModelIndexManagement = value;
                OnPropertyChanged("VMIndexManagement");
            }
        }

        public ViewModelBase Caller
        {
            get
            {
                return caller;
            }
            // Whatever the caller, the label is always the translated text for the same key.
            set
            {
                caller = value;
                BackLabel = TranslateFrmk.GenericTranslateManager.GetInstance().getValueByKey("IDS_DS_005");
            }
        }

        public string BackLabel
        {
            get { return backLabel; }
            set
            {
                backLabel = value;
                OnPropertyChanged("BackLabel");
            }
        }

        /// <summary>
        /// Not notified on its own; each check and uncheck command raises the change after updating
        /// tmpSelectRestItem.
        /// </summary>
        public bool EnableNextStep
        {
            get
            {
                if (viewModelIndexManagement != null)
                {
                    bool tmpEnabled = tmpSelectRestItem != null && tmpSelectRestItem.Count > 0;
                    return tmpEnabled;
                }

                return false;
            }
        }

        public ICommand ValidateContentSelectionCommand { get; private set; }
        public ICommand CancelContentSelectionCommand { get; private set; }
        public ICommand OpenBackCommand { get; private set; }
        public ICommand OpenBrowseArchiveContentCommand { get; private set; }
        public ICommand IsCheckedCommand { get; private set; }
        public ICommand IsUnCheckedCommand { get; private set; }
        public ICommand IsCheckedCategoryCommand { get; private set; }
        public ICommand IsUnCheckedCategoryCommand { get; private set; }
        public ICommand ExecuteSearchCommand { get; private set; }
        #endregion Properties

        #region Methods

        #region Public Methods

        public void SetCaller(ViewModelBase newCaller)
        {
            Caller = newCaller;
        }

        /// <summary>
        /// Reads every .library-ms file under the roaming application data Libraries folder and
        /// records the folder paths it lists.
        /// </summary>
        void InitWin7Lib()
        {
            UILoger.Log("Init Win7 Lib");
            try
            {
                var userDirPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                var win7LibraryPath = Path.Combine(userDirPath, @"Microsoft\Windows\Libraries\");
                if (Directory.Exists(win7LibraryPath))
                {
                    // Sorted by path so libraries are added in a stable order.
                    foreach (string lib in Directory.GetFiles(win7LibraryPath, "*.library-ms", SearchOption.AllDirectories).OrderBy(x=>x))
                    {
                        var l = new FileInfo(lib);

                        // Loaded by name from the library folder, opened read-only.
                        using (var library = Microsoft.WindowsAPICodePack.Shell.ShellLibrary.Load(Path.GetFileNameWithoutExtension(l.Name), win7LibraryPath, true))
                        {
                            var list = new List<string>();
                            Trace.WriteLine(library.GetDisplayName(Microsoft.WindowsAPICodePack.Shell.DisplayNameType.Default));
                            foreach (Microsoft.WindowsAPICodePack.Shell.ShellFileSystemFolder folder in library)
                            {
                                // Null entries are skipped, so a library can map to an empty list.
                                if (folder != null)
                                {
                                    UILoger.Log("==>" + folder.Path);
                                    list.Add(folder.Path);
                                }
                            }
                            winLibList.Add(l.FullName, list);
                        }

                    }
                }
                else
                {
                    UILoger.Log("Unable to load library " + win7LibraryPath + "don't exist! ", LogLevelEnum.WARN);
                }
            }
            catch (Exception e)
            {
                UILoger.Log("Unable to load library " + e.Message, LogLevelEnum.ERROR);
            }

        }

        /// <summary>
        /// Hides the browse archive button, then wires a fresh index manager; the constraint, the
        /// event handler and the library list are all set before RequestSearch so the first search
        /// already uses them.
        /// </summary>
        public void StartSearchRequest(string filterRequest)
        {
            ShowBrowseArchive = Visibility.Hidden;
            VMIndexManagement = new VMDataIndexManager();

            InitWin7Lib();

            if (!string.IsNullOrEmpty(filterRequest)) VMIndexManagement.SearchRoot.Query.FileNameConstraint = filterRequest;

            VMIndexManagement.PropertyChanged += VmIndexManagementPropertyChanged;
            VMIndexManagement.SetLoadLibraryList(winLibList);
            VMIndexManagement.SearchRoot.RequestSearch();
        }

        /// <summary>
        /// Unsubscribes at once, then stops the network check on a pool thread, so this call
        /// returns without waiting for StopNetworkCheck.
        /// </summary>
        public override void ClearEvent()
        {
            if (cns != null)
            {
                cns.NetworkUpdated -= NetworkUpdated;
            }
            ThreadPool.QueueUserWorkItem(new WaitCallback(CloseEvent));
        }

        #endregion Public Methods

        #region Private static Methods

        /// <summary>
        /// These can-execute callbacks ignore their argument and always allow the command.
        /// </summary>
        private static bool OnCanCancelContentSelection(object o)
        {
            return true;
        }

        private static bool OnCanOpenBack(object o)
        {
            return true;
        }

        private static bool OnCanOpenBrowseArchiveContent(object o)
        {
            return true;
        }

        private static bool OnCanOpenIsUnChecked(object o)
        {
            return true;
        }

        private static bool OnCanOpenIsChecked(object o)
        {
            return true;
        }
        private static bool OnCanValidateContentSelection(object o)
        {
            return true;
        }

        /// <summary>
        /// Depth-first walk adding every item whose IsChecked is true; false or null items are
        /// skipped but their children are still visited. Example: a parent with IsChecked null and
        /// two children, one checked, adds only that child.
        /// </summary>
        private static void Check(Collection<MVVMTreeViewItemBase> selectedChildren, ref Collection<MVVMTreeViewItemBase> tmpR)
        {
            if (selectedChildren != null && selectedChildren.Count > 0)
            {
                foreach (MVVMTreeViewItemBase child in selectedChildren)
                {
                    if (child.IsChecked != null)
                    {
                        if (child.IsChecked.Value)
                        {
                            tmpR.Add(child);
                        }
                    }
                    if (child.Children.Count > 0)
                    {
                        Check(child.Children, ref tmpR);
                    }
                }
            }
        }

        #endregion Private static Methods

        #region Private Methods

        /// <summary>
        /// Starts drive loading on its own thread so it overlaps the settings work below, and joins
        /// it before the device tables are updated.
        /// </summary>
        private void InitComponent()
        {
            // Load Volume Info and Optical Info
            Thread laodInfo = new Thread(LoadInfo);
            laodInfo.Start();

            // Try to retrieve cloud informations
            hasCloudContext = CloudProfileManagement.InitContext();
            // The field starts as Visible, the default of Visibility, so this is a real change;
            // VMIndexManagement is still null here, so no reload or search runs.
            ShowNetworkMsg = Visibility.Hidden;
            // The network watch is set up on a pool thread, not during construction.
            ThreadPool.QueueUserWorkItem(new WaitCallback(BgWorkerDoWork));

            // Command Switch
            ValidateContentSelectionCommand = new DelegateCommand<object>(ValidateContentSelection, OnCanValidateContentSelection);
            CancelContentSelectionCommand = new DelegateCommand<object>(CancelContentSelection, OnCanCancelContentSelection);
            OpenBackCommand = new DelegateCommand<object>(OpenBack, OnCanOpenBack);
            OpenBrowseArchiveContentCommand = new DelegateCommand<object>(OpenBrowseArchiveContent, OnCanOpenBrowseArchiveContent);

            IsCheckedCommand = new DelegateCommand<object>(OpenIsChecked, OnCanOpenIsChecked);
            IsUnCheckedCommand = new DelegateCommand<object>(OpenIsUnChecked, OnCanOpenIsUnChecked);

            ExecuteSearchCommand = new DelegateCommand<object>(ExecuteSearch); 

            IsCheckedCategoryCommand = new DelegateCommand<object>(OpenIsCheckedCategory);
            IsUnCheckedCategoryCommand = new DelegateCommand<object>(OpenIsUnCheckedCategory);

            // Created before any command can fire, since OpenIsChecked and OpenIsUnChecked use it
            // without a null check.
            tmpSelectRestItem = new Collection<MVVMTreeViewItemBase>();

            // Variable Switch
            startRestore = false;
            // Make sure online backup remote url is initialized
            string onlineRemoteUrl;
            // The application setting is copied only when OLServerURL is missing or empty; with no
            // setting either, only a log entry is written.
            WorkContext.Instance.ContextSettings.TryGetValue("OLServerURL", out onlineRemoteUrl);
            if (string.IsNullOrEmpty(onlineRemoteUrl))
            {
                if(!String.IsNullOrEmpty(global::System.Configuration.ConfigurationManager.AppSettings["OnlineBackupDefaultServerURL"]))
                    WorkContext.Instance.ContextSettings["OLServerURL"] = global::System.Configuration.ConfigurationManager.AppSettings["OnlineBackupDefaultServerURL"];
                else
                    UILoger.Log("Unable to find default URL for online backup remote server");
            }

            string dbPath;
            WorkContext.Instance.ContextSettings.TryGetValue("DBPath", out dbPath);
            // When DBPath is missing or empty, both the database path and the categories file path
            // are added under fixed locations.
            if (string.IsNullOrEmpty(dbPath))
            {
                WorkContext.Instance.ContextSettings.Add("DBPath", Path.Combine(PathHelper.GetStCommonAppDataPath(), "DMDB.db"));
                WorkContext.Instance.ContextSettings.Add("CategoriesDefinitionsFilePath", Path.Combine(Path.Combine(PathHelper.GetInstallationPath(), @"Components\FileBackup"), "GpExt.xml"));
            }

            // The CDP paths are overwritten on every construction.
            var cdpInfo = CDPProfileManagement.LoadProfileInfo();
            WorkContext.Instance.ContextSettings["CDPTargetPath"] = cdpInfo.DestinationFolder;
            WorkContext.Instance.ContextSettings["CDPIndexerTargetPath"] = RegistryHelper.ReadInRegistryDataSafe("CDPIndexerTargetPath");

            // The database is created only when the file is missing from the fixed path; failure
            // is logged, not thrown.
            if (!File.Exists(Path.Combine(PathHelper.GetStCommonAppDataPath(), "DMDB.db")))
            {
                if (!IndexDbManager.CreateDatabase())
                {
                    UILoger.Log("Index database creation failed!");
                }
            }

            // Waits for LoadInfo before UpdateDevicesTables runs.
            laodInfo.Join();
            if (!IndexDbManager.UpdateDevicesTables())
            {
                UILoger.Log("Devices tables update failed!");
            }
        }

        /// <summary>
        /// Runs on the thread started in InitComponent.
        /// </summary>
        void LoadInfo()
        {
            SystemDeviceHelper.GetInstance().RetrieveAllDrivesInfo();
            SystemDeviceHelper.GetInstance().RetrieveOpticalDrives();
        }

        /// <summary>
        /// Is executed on a thread pool thread
        /// </summary>
        /// <param name="state"></param>
        private void BgWorkerDoWork(object state)
        {
            //check if connection is available
            //network is not available at opening of view no need to check it if network is not available
            UILoger.LogVar(new { hasCloudContext });
            // Without a cloud context the check is never started, so ShowNetworkMsg stays Hidden.
            if (hasCloudContext)
            {

                cns.NetworkUpdated += new Action(NetworkUpdated);
                cns.StartNetworkCheck();
            }
        }

        /// <summary>
        /// Offline shows the message and online hides it; the setter reloads the search only when
        /// the value actually flips.
        /// </summary>
        private void NetworkUpdated()
        {
            if (cns != null)
                ShowNetworkMsg = cns.OnlineNetWorkIsAvaible ? Visibility.Hidden : Visibility.Visible;
            UILoger.LogVar(new { ShowNetworkMsg });
        }

        /// <summary>
        /// Acts only on RestoreList and only after a validation; the flag is cleared first so a
        /// second notification does not open the summary again.
        /// </summary>
        private void VmIndexManagementPropertyChanged(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "RestoreList" && startRestore)
            {
                startRestore = false;
                // The shared summary instance receives this view model before its view is shown.
                RestoreIndexedDataSummary restoreIndexed = Singleton<RestoreIndexedDataSummary>.Instance;
                restoreIndexed.AssignSearchVM(this);

                DataRestoreSummary view = new DataRestoreSummary() { VM = restoreIndexed };
                WpfViewBase.ChangeMainView(view);
            }
        }

        /// <summary>
        /// The flag is set before the build starts, so a RestoreList notification raised during
        /// StartBuildRestoreList is still recognized.
        /// </summary>
        private void ValidateContentSelection(object o)
        {
            startRestore = true;
            VMIndexManagement.StartBuildRestoreList(true, true);
        }

        /// <summary>
        /// A category toggle can change many items, so the list is rebuilt from the whole tree
        /// instead of adjusted.
        /// </summary>
        private void OpenIsCheckedCategory(object o)
        {
            if (tmpSelectRestItem != null)
            {
                tmpSelectRestItem.Clear();
                LaunchVerif();
            }
            OnPropertyChanged("EnableNextStep");
        }

        private void OpenIsUnCheckedCategory(object o)
        {
            if (tmpSelectRestItem != null)
            {
                tmpSelectRestItem.Clear();
                LaunchVerif();
            }
            OnPropertyChanged("EnableNextStep");
        }

        /// <summary>
        /// Walks the children of each search result, not the result items themselves. An exception,
        /// such as a result that is not a VMSavedItemTreeViewItem, is ignored and leaves the list
        /// partly filled.
        /// </summary>
        private void LaunchVerif()
        {
            try
            {
                foreach (VMSavedItemTreeViewItem item in viewModelIndexManagement.SearchResult)
                {
                    Check(item.Children, ref tmpSelectRestItem);
                }
            }
            catch
            {
                //Ignore exceptions
            }
        }

        private void OpenIsChecked(object o)
        {
            MVVMTreeViewItemBase currentItem = o as MVVMTreeViewItemBase;
            // Arguments that are not tree items are ignored, but the change is still raised.
            if (currentItem != null) tmpSelectRestItem.Add(currentItem);
            OnPropertyChanged("EnableNextStep");
        }

        private void OpenIsUnChecked(object o)
        {
            MVVMTreeViewItemBase currentItem = o as MVVMTreeViewItemBase;
            // Removing an item that is not in the list has no effect.
            if (currentItem != null && tmpSelectRestItem.Count > 0) tmpSelectRestItem.Remove(currentItem);
            OnPropertyChanged("EnableNextStep");
        }

        /// <summary>
        /// Shows the browse archive button, then runs the search root's start command when both the
        /// manager and its search root exist.
        /// </summary>
        private void ExecuteSearch(object o)
        {
            ShowBrowseArchive = Visibility.Visible;
            if ((VMIndexManagement != null) && (VMIndexManagement.SearchRoot != null)) VMIndexManagement.SearchRoot.StartCommand.Execute(null);
        }

        private void OpenBrowseArchiveContent(object o)
        {
            // Created once and reused, so the archive list keeps its state between visits.
            if (archiveListVm == null) archiveListVm = new BrowseArchiveListViewModel() { Caller = this };

            BrowseArchiveListView view = new BrowseArchiveListView() { VM = archiveListVm };
            WpfViewBase.ChangeMainView(view);
        }

        /// <summary>
        /// Clears the shared restore list before returning to the home view.
        /// </summary>
        private void OpenBack(object o)
        {
            Singleton<RestoreIndexedDataSummary>.Instance.VMIndexManagement.ClearRestoreList();

            Home view = new Home() { VM = new HomeViewModel() };
            WpfViewBase.ChangeMainView(view);
        }

        /// <summary>
        /// From DataRestoreMainViewModel, clears the shared restore list and rebuilds the restore
        /// main view and its sub view; from any other caller, returns to the summary and keeps the
        /// list.
        /// </summary>
        private void CancelContentSelection(object o)
        {
            if (Caller is DataRestoreMainViewModel)
            {
                Singleton<RestoreIndexedDataSummary>.Instance.VMIndexManagement.ClearRestoreList();
                RestoreMain view = new RestoreMain() { VM = new RestoreMainViewModel(DataFeature.DataRestore) };
                WpfViewBase.ChangeMainView(view, false);

                DataRestoreMain viewEx = new DataRestoreMain() { VM = new DataRestoreMainViewModel() };
                WpfViewBase.ChangeSubView(viewEx, false);
            }
            else
            {
                DataRestoreSummary view = new DataRestoreSummary() { VM = Singleton<RestoreIndexedDataSummary>.Instance };
                WpfViewBase.ChangeMainView(view);
            }
        }

        /// <summary>
        /// Unsubscribes again and clears cns, so NetworkUpdated stops changing ShowNetworkMsg.
        /// </summary>
        private void CloseEvent(object state)
        {
            if (cns != null)
            {
                cns.StopNetworkCheck();
                cns.NetworkUpdated -= NetworkUpdated;
                cns = null;
            }
        }

        #endregion Private Methods

        #endregion Methods
    }
}
