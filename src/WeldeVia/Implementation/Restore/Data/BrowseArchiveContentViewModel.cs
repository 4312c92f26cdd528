/*
 * Lets the user pick an archive folder, lists the files stored in it, filters that list with a
 * wildcard search, and passes the checked file versions on to the restore flow. Setting a path
 * starts StartSearchContent, which finds the archive kind from its index file and runs the
 * enumeration on a BackgroundWorker. PhSelectRecoveryHandler hands results back through
 * EnumerateContentDoneFunction, which builds the tree items into allArchivedFiles.
 * RunWorkerCompleted then refreshes the list, or restarts the run for a path that was queued while
 * the worker was busy. The checkbox commands and the bulk selection commands share
 * selectItemCount, which drives EnableNextStep.
 */
namespace WeldeVia.Implementation.Restore.Data
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.ComponentModel;
    using global::System.IO;
    using global::System.Linq;
    using global::System.Text.RegularExpressions;
    using global::System.Windows;
    using global::System.Windows.Controls;
    using global::System.Windows.Forms;
    using global::System.Windows.Input;
    using STCommonData.BackupManagement;
    using STDataManagementLogic.ViewModels;
    using STUICore.Core;
    using STUICore.Logging;
    using STUIMvvmCommon.View;
    using ViewBase = STUIMvvmCommon.View.ViewBase;
    using STUIMvvmCommon.ViewModel;
    using STUIComponents.SelectiveRecovery;
    using STUIComponents.SystemRestore;
    using STUIViews;
    using STUIViews.Restore.DataRestore;
    using TranslateFrmk;
    using CultureInfo = global::System.Globalization.CultureInfo;
    using Thread = global::System.Threading.Thread;

    /// <summary>
    /// Backs the archive content browsing view. The archive folder comes from SetArchiveToExplore
    /// or from the ArchivePath setter.
    /// </summary>
    public class BrowseArchiveContentViewModel : ViewModelBase
    {
        /// <summary>
        /// Archive kind found by StartSearchContent from the index file in the folder. It chooses
        /// which enumeration DoWork runs and the Type given to the backup built in
        /// EnumerateContentDoneFunction.
        /// </summary>
        private enum EnumerationArchiveType
        {
            /// <summary>
            /// The FFB enumeration archive type
            /// </summary>
            FFB = 0,

            /// <summary>
            /// The Base enumeration archive type
            /// </summary>
            FSB = 1,

            /// <summary>
            /// The unknown enumeration archive type
            /// </summary>
            UNKNOWN = 2
        }

        /// <summary>
        /// Lifecycle of one enumeration run. Only Busy makes the spinner visible, and only Ready
        /// with no cancel request lets RunWorkerCompleted publish the results.
        /// </summary>
        private enum EnumerationState
        {
            Ready = 0,
            Busy = 3,
            Cancelled = 2
        }

        /// <summary>
        /// Performs the actual enumeration and reports the collected entries through the callback
        /// registered in the constructor.
        /// </summary>
        private readonly PhSelectRecoveryHandler restoreHandler;
        /// <summary>
        /// Single worker reused for every enumeration; a second start while it is busy is queued
        /// through pendingArchive instead of run at once.
        /// </summary>
        private BackgroundWorker _bgw;
        /// <summary>
        /// Set when a new path arrives during a run, so the finished run is treated as cancelled
        /// and the queued path is enumerated next.
        /// </summary>
        private bool queryCancelAsync;

        /// <summary>
        /// Held true while a bulk selection method sets IsChecked itself, so OpenIsChecked does not
        /// count those changes a second time.
        /// </summary>
        private bool updateAllArchiveFilesExecuted = false;

        private ArchiveReference archiveToExplore;
        /// <summary>
        /// Path recorded by StartSearchContent when the worker was busy; RunWorkerCompleted reads
        /// and clears it.
        /// </summary>
        private string pendingArchive = string.Empty;
        private string searchConstraint = string.Empty;
        private string archivePath = string.Empty;
        private string warningMessage = string.Empty;
        private EnumerationState enumerationState;
        /// <summary>
        /// Index file name for the detected archive; in the differential case it holds the full
        /// path of the first matching file.
        /// </summary>
        private string archiveName = string.Empty;
        private EnumerationArchiveType archiveType = EnumerationArchiveType.UNKNOWN;
        private Visibility warningMessageVisibility = Visibility.Collapsed;
        private ViewModelBase caller = null;
        /// <summary>
        /// Every entry from the last finished enumeration; it is null until the first
        /// StartSearchContent run.
        /// </summary>
        private List<MVVMTreeViewItemBase> allArchivedFiles = null;
        /// <summary>
        /// Number of checked file items, kept by the checkbox handler and rebuilt by the bulk
        /// methods; EnableNextStep is true when it is above zero.
        /// </summary>
        private int selectItemCount = 0;

        private BrowseArchiveContentViewModel()
        {
            // Every CanExecute delegate returns true, so these commands are always enabled.
            this.ValidateContentSelectionCommand    = new DelegateCommand<object>(ValidateContentSelection, OnCanValidateContentSelection);
            this.CancelContentSelectionCommand      = new DelegateCommand<object>(CancelContentSelection, OnCanCancelContentSelection);
            this.BrowseForArchiveCommand            = new DelegateCommand<object>(BrowseForArchive, OnCanBrowseForArchive);
            this.OpenBackCommand                    = new DelegateCommand<object>(OpenBack, OnCanOpenBack);
            this.SearchCommand                      = new DelegateCommand<object>(Search, OnCanSearch);
            this.SelectUnSelectAllFileArchiveCommand= new DelegateCommand<object>(SelectUnSelectAllFileArchive, OnCanSelectUnSelectAllFileArchive);
            this.InvertSelectionCommand             = new DelegateCommand<object>(InvertSelection, OnCanInvertSelection);
            // Checking and unchecking both go to OpenIsChecked, which reads the checkbox state to
            // tell them apart.
            this.IsCheckedCommand                   = new DelegateCommand<object>(OpenIsChecked);
            this.IsUnCheckedCommand                 = new DelegateCommand<object>(OpenIsChecked);

            this._bgw = new BackgroundWorker();
            this._bgw.DoWork              += new DoWorkEventHandler(this._bgw_DoWork);
            this._bgw.RunWorkerCompleted  += new RunWorkerCompletedEventHandler(this._bgw_RunWorkerCompleted);

            // Registers the callback through which the handler delivers the enumerated entries.
            this.restoreHandler           = new PhSelectRecoveryHandler {EnumerateContentDoneFunc = this.EnumerateContentDoneFunction};

            this.selectItemCount = 0;
        }

        public ViewModelBase Caller
        {
            get
            {
                return this.caller;
            }

            set
            {
                this.caller = value;
            }
        }

        public ICommand ValidateContentSelectionCommand
        {
            get;
            private set;
        }

        public ICommand CancelContentSelectionCommand
        {
            get;
            private set;
        }

        public ICommand BrowseForArchiveCommand
        {
            get;
            private set;
        }

        public ICommand OpenBackCommand
        {
            get;
            private set;
        }

        public ICommand SearchCommand
        {
            get;
            private set;
        }

        public ICommand SelectUnSelectAllFileArchiveCommand
        {
            get;
            private set;
        }

        public ICommand InvertSelectionCommand
        {
            get;
            private set;
        }

        public ICommand IsCheckedCommand
        {
            get;
            private set;
        }

        public ICommand IsUnCheckedCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Reading this property unchecks every item in allArchivedFiles first, so each refresh of
        /// the list clears the current selection.
        /// </summary>
        public List<MVVMTreeViewItemBase> ArchivedFiles
        {
            get
            {
                foreach (var archivedFile in this.allArchivedFiles)
                {
                    archivedFile.IsChecked = false;
                }

                // The search text is a wildcard pattern matched case-insensitively against each
                // file's folder path joined with its name. For "report.doc" the text gains a "*\*"
                // prefix and a trailing "*", and becomes ^.*\\.*report\.doc.*$, so
                // "c:\docs\report.docx" matches.
                if (!string.IsNullOrEmpty(this.SearchConstraint))
                {
                    string regexSearch = SearchConstraint.ToLower();
                    // A pattern with no backslash is a bare name and may appear after any folder
                    // separator.
                    if (!regexSearch.Contains("\\"))
                    {
                        regexSearch = "*\\*" + regexSearch;
                    }

                    // A pattern that starts with a drive such as "c:\data" stays anchored at the
                    // path start, giving ^c:\\data.*$. Any other pattern gets a leading "*".
                    if (regexSearch[0] != '*' && (regexSearch.Length <= 1 || regexSearch[1] != ':'))
                    {
                        regexSearch = "*" + regexSearch;
                    }

                    regexSearch += "*";
                    // Escaping makes every character literal, and then the escaped "*" and "?"
                    // become ".*" and "." again.
                    regexSearch = "^" + Regex.Escape(regexSearch)
                                                  .Replace("\\*", ".*")
                                                  .Replace("\\?", ".") + "$";

                    var searchRule = new Regex(regexSearch);
                    // Only file version items can match, so a placeholder entry is dropped from a
                    // filtered result.
                    var allExpectedArchivedFiles = this.allArchivedFiles
                                                   .Where(x => x is VMFileVersionTreeViewItem && searchRule.IsMatch(Path.Combine(((VMFileVersionTreeViewItem)x).Version.File.ParentFolder.FullPath, ((VMFileVersionTreeViewItem)x).Version.File.Name).ToLower()))
                                                   .ToList<MVVMTreeViewItemBase>();

                    // An empty filter result shows a single placeholder item instead of an empty
                    // list.
                    if (allExpectedArchivedFiles.Count() == 0)
                    {
                        VMNoFile vmNoFile = new VMNoFile();
                        allExpectedArchivedFiles.Add(vmNoFile);
                    }

                    return allExpectedArchivedFiles;
                }
                
                return this.allArchivedFiles;
            }
        }

        /// <summary>
        /// Uses the same filter as ArchivedFiles but leaves the IsChecked values alone and returns
        /// null before any enumeration. InvertSelection relies on this to keep the current checks.
        /// </summary>
        public List<MVVMTreeViewItemBase> CurrentFilterSelection
        {
            get
            {
                if (this.allArchivedFiles == null)
                {
                    return null;
                }

                if (!string.IsNullOrEmpty(this.SearchConstraint))
                {
                    string regexSearch = SearchConstraint.ToLower();
                    if (!regexSearch.Contains("\\"))
                    {
                        regexSearch = "*\\*" + regexSearch;
                    }

                    if (regexSearch[0] != '*' && (regexSearch.Length <= 1 || regexSearch[1] != ':'))
                    {
                        regexSearch = "*" + regexSearch;
                    }

                    regexSearch += "*";
                    regexSearch = "^" + Regex.Escape(regexSearch)
                                                  .Replace("\\*", ".*")
                                                  .Replace("\\?", ".") + "$";

                    var searchRule = new Regex(regexSearch);
                    var allExpectedArchivedFiles = this.allArchivedFiles
                                                   .Where(x => x is VMFileVersionTreeViewItem && searchRule.IsMatch(Path.Combine(((VMFileVersionTreeViewItem)x).Version.File.ParentFolder.FullPath, ((VMFileVersionTreeViewItem)x).Version.File.Name).ToLower()))
                                                   .ToList<MVVMTreeViewItemBase>();
                    if (allExpectedArchivedFiles.Count() == 0)
                    {
                        VMNoFile vmNoFile = new VMNoFile();
                        allExpectedArchivedFiles.Add(vmNoFile);
                    }

                    return allExpectedArchivedFiles;
                }
                
               return this.allArchivedFiles;
            }
        }

        /// <summary>
        /// Set by the selection methods, which raise the change notification for it by hand.
        /// </summary>
        public bool EnableNextStep { get; private set; }

        public string SearchConstraint
        {
            get
            {
                return this.searchConstraint;
            }

            set
            {
                if (value != this.searchConstraint)
                {
                    this.searchConstraint = value;
                    this.OnPropertyChanged("SearchConstraint");
                }
            }
        }

        public Visibility IsBusySpinnerVisibility
        {
            get
            {
                // The value comes from enumerationState, which DoWork changes on the worker
                // thread.
                return this.enumerationState == EnumerationState.Busy ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public string ArchivePath
        {
            get
            {
                return this.archivePath;
            }

            // A new path clears any earlier warning and starts a new enumeration. An unchanged
            // value is ignored and does not restart it.
            set
            {
                if (value != this.archivePath)
                {
                    this.archivePath = value;
                    this.WarningMessage = string.Empty;
                    this.WarningMessageVisibility = Visibility.Collapsed;

                    this.OnPropertyChanged("ArchivePath");
                    this.StartSearchContent();
                }
            }
        }

        public Visibility WarningMessageVisibility
        {
            get
            {
                return this.warningMessageVisibility;
            }

            set
            {
                if (value != this.warningMessageVisibility)
                {
                    this.warningMessageVisibility = value;
                    this.OnPropertyChanged("WarningMessageVisibility");
                }
            }
        }

        public string WarningMessage
        {
            get
            {
                return this.warningMessage;
            }

            set
            {
                if (value != this.warningMessage)
                {
                    this.warningMessage = value;
                    this.OnPropertyChanged("WarningMessage");
                }
            }
        }

        /// <summary>
        /// Writes the field directly, so no ArchivePath notification is raised and the warning is
        /// not cleared, then starts the enumeration. Returns the instance so the call can be
        /// chained.
        /// </summary>
        public BrowseArchiveContentViewModel SetArchiveToExplore(ArchiveReference newArchiveToExplore)
        {
            this.archiveToExplore = newArchiveToExplore;
            this.archivePath = this.archiveToExplore.ArchiveFolderPath;

            StartSearchContent();
            return this;
        }

        private static bool OnCanSelectUnSelectAllFileArchive(object o)
        {
            return true;
        }

        private static bool OnCanInvertSelection(object o)
        {
            return true;
        }

        private static bool OnCanBrowseForArchive(object o)
        {
            return true;
        }

        private static bool OnCanValidateContentSelection(object o)
        {
            return true;
        }

        private static bool OnCanCancelContentSelection(object o)
        {
            return true;
        }

        private static bool OnCanOpenBack(object o)
        {
            return true;
        }

        private static bool OnCanSearch(object o)
        {
            return true;
        }

        /// <summary>
        /// When the worker is busy, only the request is recorded; RunWorkerCompleted restarts with
        /// the newest path once the current run ends.
        /// </summary>
        private void StartSearchContent()
        {
            if (this._bgw.IsBusy == true)
            {
                this.pendingArchive = this.ArchivePath;
                this.queryCancelAsync = true;
                return;
            }

            // Resets the detection results so that a folder without an index file is not
            // enumerated with the previous archive kind.
            this.enumerationState = EnumerationState.Ready;
            this.archiveType = EnumerationArchiveType.UNKNOWN;
            this.archiveName = string.Empty;

            string wholeArchivePath = this.ArchivePath;

            UILoger.Log("BROWSE ARCHIVE PATH FOR ENUMERATE: " + wholeArchivePath);
            // Publishes an empty list at once, which unchecks nothing and lets the view show the
            // folder as having no content yet.
            this.allArchivedFiles = new List<MVVMTreeViewItemBase>();
            this.OnPropertyChanged("ArchivedFiles");

            // Check multiple media Search Criteria
            if (this.CheckMultipleOpticalMediaArchive(wholeArchivePath))
            {
                UILoger.Log("Archive on multiple optical media!");
                this.WarningMessage = GenericTranslateManager.Instance.getValueByKey("IDS_FR_017");
                this.WarningMessageVisibility = Visibility.Visible;
                return;
            }

            // The call with false comes before the file checks, and the finally block calls it
            // again with true even if a check throws.
            RestoreHandler.ProtectAllSystemDiskPartitions(false);
            try
            {
                // Detection order matters: "Base.inp" wins, then "<folder name>_FFB.inp". For
                // "E:\Backups\Mon" the second check looks for "Mon_FFB.inp".
                if (File.Exists(Path.Combine(wholeArchivePath, "Base.inp")))
                {
                    UILoger.Log("Archive on FSB !");
                    this.archiveName = "Base.inp";
                    this.archiveType = EnumerationArchiveType.FSB;
                }
                else if (File.Exists(Path.Combine(wholeArchivePath, Path.GetFileName(wholeArchivePath) + "_FFB.inp")))
                {
                    UILoger.Log("Archive on FFB !");
                    this.archiveName = Path.GetFileName(wholeArchivePath) + "_FFB.inp";
                    this.archiveType = EnumerationArchiveType.FFB;
                }
                else
                {
                    // FFB differential -> special cast with name of file variable
                    if (!string.IsNullOrEmpty(wholeArchivePath))
                    {
                        try
                        {
                            UILoger.Log("Archive on FFB diff!");
                            var dir = new DirectoryInfo(wholeArchivePath);
                            // Any "*_FFB.inp" file is accepted here, and the first one returned is
                            // used. When none exists the path is emptied, so DoWork does nothing
                            // and the list stays empty.
                            var csvFiles = dir.GetFiles("*_FFB.inp");
                            if (csvFiles.Count() > 0)
                            {
                                this.archiveName = csvFiles[0].FullName;
                                this.archiveType = EnumerationArchiveType.FFB;
                            }
                            else
                            {
                                // The file does not exist we don't try to enumerate content
                                wholeArchivePath = string.Empty;
                            }
                        }
                        catch (Exception ex)
                        {
                            // After an error here archiveType stays UNKNOWN, so DoWork enumerates
                            // nothing even though the path is not empty.
                            UILoger.LogErrorStringFormatted("Archive on FFB diff! {0} - {1}", ex.Message, ex.StackTrace);
                        }
                    }
                }
            }
            finally
            {
                RestoreHandler.ProtectAllSystemDiskPartitions(true);
            }

            // Resfresh spinner
            this.queryCancelAsync = false;
            // The worker starts even with an empty path; RunWorkerCompleted then only refreshes
            // the list.
            this._bgw.RunWorkerAsync(wholeArchivePath);
            Thread.Sleep(100);
            
            // This notification after the pause lets the view read enumerationState again, which
            // DoWork sets to Busy on the worker thread.
            this.OnPropertyChanged("IsBusySpinnerVisibility");
        }

        /// <summary>
        /// Returns true only when the path is on an optical drive whose disc shows that it belongs
        /// to a set of more than one. Errors while listing drives are logged and treated as not
        /// optical.
        /// </summary>
        private bool CheckMultipleOpticalMediaArchive(string path)
        {
            bool result = false;
            DrvInfo drvInfo = null;
            try
            {
                foreach (DrvInfo item in SystemDeviceHelper.GetInstance().OpticalDriveList)
                {
                    // Compares the first two characters of the path, such as "D:", with each
                    // optical drive letter. A path shorter than two characters throws inside the
                    // try and is logged.
                    if (item.DriveLetter == path.Substring(0, 2))
                    {
                        drvInfo = item;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                UILoger.Log("An error occured during search optical " + ex.Message, LogLevelEnum.E_ERROR);
            }

            if (drvInfo != null)
            {
                string drive = Path.GetPathRoot(path);

                if (drive != null && File.Exists(Path.Combine(drive, "Images.lst")))
                {
                    try
                    {
                        using (var reader = new StreamReader(Path.Combine(drive, "Images.lst")))
                        {
                            string line;
                            while ((line = reader.ReadLine()) != null)
                            {
                                // Only the first "MediaCount=" line is read. The 11 characters
                                // removed are that prefix, so "MediaCount=3" gives 3 and returns
                                // true. A value that does not parse gives 0, which counts as a
                                // single disc.
                                if (line.StartsWith("MediaCount="))
                                {
                                    int count = 0;
                                    int.TryParse(line.Remove(0, 11), out count);
                                    if (count > 1)
                                    {
                                        result = true;
                                    }

                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        UILoger.Log("An error occured Search media count " + ex.Message, LogLevelEnum.E_ERROR);
                    }
                }
                else if (drive != null && File.Exists(Path.Combine(drive, "Preload\\AskCD1")))
                {
                    result = true;
                }
                else if (drive != null && File.Exists(Path.Combine(drive, "Preload\\CD1")))
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Runs on the worker thread with the path passed to RunWorkerAsync. It uses archiveType
        /// and archiveName, which StartSearchContent set before starting the run.
        /// </summary>
        private void _bgw_DoWork(object sender, DoWorkEventArgs e)
        {
            string wholeArchivePath = e.Argument as string;
            if (!string.IsNullOrEmpty(wholeArchivePath))
            {
                this.enumerationState = EnumerationState.Busy;

                const string NoSearchCriteria = "";

                RestoreHandler.ProtectAllSystemDiskPartitions(false);
                try
                {
                    if (this.archiveType == EnumerationArchiveType.FSB)
                    {
                        this.restoreHandler.EnumerateContent(wholeArchivePath, NoSearchCriteria);
                    }
                    else if (this.archiveType == EnumerationArchiveType.FFB)
                    {
                        // FFB enumeration takes the index file name without its extension, which
                        // also removes the directory from the full path kept in the differential
                        // case.
                        this.restoreHandler.EnumerateFFBContent(wholeArchivePath, Path.GetFileNameWithoutExtension(this.archiveName));
                    }
                }
                finally
                {
                    // The finally block always leaves the Busy state, marking the run Cancelled
                    // when a newer path arrived meanwhile, and restores the partition protection.
                    this.enumerationState = this.queryCancelAsync ? EnumerationState.Cancelled : EnumerationState.Ready;
                    RestoreHandler.ProtectAllSystemDiskPartitions(true);
                }

                this.OnPropertyChanged("IsBusySpinnerVisibility");
            }
        }

        /// <summary>
        /// A normal end shows any error as a warning and refreshes the list. Otherwise the queued
        /// path is enumerated next.
        /// </summary>
        private void _bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (this.enumerationState == EnumerationState.Ready && !this.queryCancelAsync)
            {
                if (e.Error != null)
                {
                    UILoger.Log("Archive content enumeration failed: " + e.Error.Message, LogLevelEnum.E_ERROR);
                    this.WarningMessage = GenericTranslateManager.Instance.getValueByKey("IDS_FR_018");
                    this.WarningMessageVisibility = Visibility.Visible;
                }

                this.OnPropertyChanged("ArchivedFiles");
                return;
            }

            string nextArchive = !string.IsNullOrEmpty(this.pendingArchive) ? this.pendingArchive : string.Empty;
            this.pendingArchive = string.Empty;
            // The ArchivePath setter ignores an unchanged value, so a queued path that equals the
            // current one is restarted directly.
            if (nextArchive == this.archivePath)
            {
                this.StartSearchContent();
            }
            else
            {
                this.ArchivePath = nextArchive;
            }
        }

        /// <summary>
        /// Turns the raw entries into file version tree items that all belong to one backup object
        /// describing the browsed archive. It sets allArchivedFiles without raising a notification;
        /// RunWorkerCompleted raises it afterwards.
        /// </summary>
        private void EnumerateContentDoneFunction(RecoveryImageFileCollection listContent)
        {
            List<MVVMTreeViewItemBase> data = new List<MVVMTreeViewItemBase>();

            // Fake backup
            IBackup fileBackup = new LBBackup
            {
                Id = 0,
                ArchiveName = Path.Combine(this.archivePath, this.archiveName),
                Type = this.archiveType == EnumerationArchiveType.FFB ? 1 : 0,
                GUID = "BROWSE_TEMPORARY_STRUCTURE_" + this.archiveType.ToString(),
                TargetVolume = new LBVolume()
            };

            // The volume, its serial and the media label all come from the root of the archive
            // path, so an archive on "E:\Backups" is tied to "E:\".
            fileBackup.TargetVolume.MountPoint = Path.GetPathRoot(fileBackup.ArchiveName);
            var vol = new VolumeDataEx();
            vol.Initialize(fileBackup.TargetVolume.MountPoint);

            fileBackup.TargetVolume.VolumeID = vol.VolumeID;
            fileBackup.TargetVolume.VolumeSN = vol.VolumeSN.ToString(CultureInfo.InvariantCulture);

            var media = new LBMedia();
            var driveInfo = new DriveInfo(fileBackup.TargetVolume.MountPoint);
            media.Description = driveInfo.VolumeLabel;
            media.Name = driveInfo.Name;
            (fileBackup.TargetVolume as LBVolume).Media = media;

            Dictionary<string, IFile> cacheFile = new Dictionary<string, global::STCommonData.BackupManagement.IFile>();
            Dictionary<string, IFolder> cacheFolder = new Dictionary<string, global::STCommonData.BackupManagement.IFolder>();

            // Define current drive letter
            string driveNameLetter = Environment.GetFolderPath(Environment.SpecialFolder.Windows).Substring(0, 1);

            // Iterate on results
            foreach (RecoveryImageFile file in listContent)
            {
                IFile currentFile = null;

                IFileVersion version = new LBFileVersion { Backup = fileBackup };

                if (this.archiveType == EnumerationArchiveType.FSB)
                {
                    file.ArchiveFileName = driveNameLetter + file.ArchiveFileName;
                }

                // Entries with the same name share one LBFile, and files in the same directory
                // share one LBFolder. Each entry still gets its own version and tree item, so
                // repeated names appear as separate versions of one file.
                cacheFile.TryGetValue(file.ArchiveFileName, out currentFile);

                if (currentFile != null)
                {
                    version.File = currentFile;
                }
                else
                {
                    currentFile = new LBFile();
                    version.File = currentFile;
                    currentFile.Name = Path.GetFileName(file.ArchiveFileName);
                    currentFile.Extension = Path.GetExtension(file.ArchiveFileName);
                    string folderPath = global::System.IO.Path.GetDirectoryName(file.ArchiveFileName);
                    IFolder parentFolder = null;

                    cacheFolder.TryGetValue(folderPath, out parentFolder);

                    if (parentFolder != null)
                    {
                        currentFile.ParentFolder = parentFolder;
                    }
                    else
                    {
                        parentFolder = new LBFolder();
                        currentFile.ParentFolder = parentFolder;
                        parentFolder.FullPath = folderPath;
                        parentFolder.Name = Path.GetFileName(folderPath);

                        cacheFolder[folderPath] = parentFolder;
                    }

                    cacheFile[file.ArchiveFileName] = currentFile;
                }

                VMFileVersionTreeViewItem vm = new VMFileVersionTreeViewItem();
                vm.IsChecked = false;
                vm.Version = version;
                data.Add(vm);
            }

            // An archive with no entries shows a single placeholder item.
            if (data.Count == 0)
            {
                VMNoFile vmNoFile = new VMNoFile();
                data.Add(vmNoFile);
            }

            this.allArchivedFiles = data;
        }

        private void OpenIsChecked(object o)
        {
            // Changes made while a bulk selection runs are ignored, because those methods recount
            // selectItemCount themselves.
            if (!updateAllArchiveFilesExecuted)
            {
                global::System.Windows.Controls.CheckBox chk = o as global::System.Windows.Controls.CheckBox;
                // Anything that is not a checked checkbox, including null or an indeterminate
                // state, counts as an uncheck. The count never goes below zero.
                if (chk != null && chk.IsChecked != null && chk.IsChecked.Value)
                    selectItemCount++;
                else
                {
                    if (selectItemCount > 0)
                        selectItemCount--;
                }
                EnableNextStep = selectItemCount > 0;
                OnPropertyChanged("EnableNextStep");
            }

        }

        /// <summary>
        /// Using a generic input to provide the 'IsChecked' value to fill
        /// </summary>
        /// <param name="o"></param>
        private void SelectUnSelectAllFileArchive(object o)
        {
            updateAllArchiveFilesExecuted = true;

            // IsChecked is a tri state. When checked all sub items are selected. When Unchecked all items are deselected
            Nullable<bool> finalValue = null;
            try
            {
                // Parsing accepts "True" or "False" in any letter case. Any other value, or a null
                // argument, falls back to false.
                finalValue = bool.Parse(o.ToString());
            }
            catch
            {
                finalValue = false;
                UILoger.Log("Unable to parse value", LogLevelEnum.E_ERROR);
            }

            // If no files in view model, nothing to select/deselect
            if (this.allArchivedFiles != null)
            {
                this.selectItemCount = 0;

                // Currently what you see ins should be what you get
                foreach (var archivedFile in this.ArchivedFiles)
                {
                    VMFileVersionTreeViewItem archvFile = archivedFile as VMFileVersionTreeViewItem;
                    if (archvFile != null)
                    {
                        archivedFile.IsChecked = finalValue;
                        if (finalValue.Value)
                            this.selectItemCount++;
                    }
                }

                // EnableNextStep follows the requested value rather than the count, so it is true
                // after "select all" whenever files are loaded.
                this.EnableNextStep = finalValue.Value;
                OnPropertyChanged("EnableNextStep");
            }

            updateAllArchiveFilesExecuted = false;
        }

        private void InvertSelection(object o)
        {
            this.updateAllArchiveFilesExecuted = true;

            this.selectItemCount = 0;
            // Uses CurrentFilterSelection because going through ArchivedFiles would clear every
            // check before it could be inverted.
            var currentAllArchivedFiles = this.CurrentFilterSelection;
            if (currentAllArchivedFiles != null)
            {
                // Only visible file items are flipped and counted, so the count afterwards covers
                // only the files that pass the filter.
                foreach (var test in currentAllArchivedFiles)
                {
                    VMFileVersionTreeViewItem version = test as VMFileVersionTreeViewItem;
                    if (version != null)
                    {
                        test.IsChecked = !test.IsChecked;
                        if (test.IsChecked.Value)
                            this.selectItemCount++;
                    }
                }
            }

            this.EnableNextStep = this.selectItemCount > 0;
            OnPropertyChanged("EnableNextStep");

            this.updateAllArchiveFilesExecuted = false;
        }
        
        /// <summary>
        /// Choosing OK goes through the ArchivePath setter, which starts the enumeration; choosing
        /// the same folder again does nothing.
        /// </summary>
        private void BrowseForArchive(object o)
        {
            using (var fbd = new FolderBrowserDialog())
            {
                fbd.ShowNewFolderButton = true;
                fbd.RootFolder = Environment.SpecialFolder.MyComputer;
                DialogResult result = fbd.ShowDialog();

                if (result == DialogResult.OK)
                {
                    this.ArchivePath = fbd.SelectedPath;
                }
            }
        }

        private void ValidateContentSelection(object o)
        {
            // Checks are read from the full list, not the filtered one, and the query is evaluated
            // lazily inside each branch below.
            var checkedItems = this.allArchivedFiles.Where(x =>
            {
                Nullable<bool> isChecked = x.IsChecked;
                return isChecked != null && isChecked.Value && isChecked != null;
            });

            List<IFileVersion> selectedVersions = new List<IFileVersion>();

            // Depending on the path of use the action will vary

            // Step 1 : What is the current path for that direction, was it init
            // Init case
             if (this.Caller == null)
            {
                // Build the selection context 
                FileRestorationProfile fileRestorationProfile = new FileRestorationProfile();

                foreach (var item in checkedItems)
                {
                    VMFileVersionTreeViewItem version = item as VMFileVersionTreeViewItem;
                    if (version != null)
                    {
                        selectedVersions.Add(version.Version);
                    }
                }

                fileRestorationProfile.VersionsToRestore = selectedVersions;

                bool validSelection = true;

                // Case of nothing selected
                if (fileRestorationProfile.VersionsToRestore.Count() == 0)
                {
                    validSelection = false;
                }

                if (validSelection)
                {
                    // The context as to be given to the SettingsView & the SelectionView through vm
                    DataRestoreSettings view = new DataRestoreSettings();
                    view.VM = new DataRestoreSettingsViewModel(fileRestorationProfile);
                    ViewBase.ChangeMainView(view, true);
                }
                else
                {
                  ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_REST_021"), STUIMvvmCommon.Service.MessageBoxButton.OK, null);
                }
            }
             else
             {
                // Cast case
                RestoreIndexedDataSummary vm = this.Caller as RestoreIndexedDataSummary;
                if (vm != null)
                {
                    // Case using the 2 cvm
                    // Let's get the referenre of the list of selected things
                    foreach (var item in checkedItems)
                    {
                        VMFileVersionTreeViewItem version = item as VMFileVersionTreeViewItem;
                        if (version != null)
                        {
                            // Add those item
                            IFileVersion fileVersionToAdd = vm.VMIndexManagement.RestoreList.Where(x => 
                                                                                        x.GetType().Name == version.Version.GetType().Name &&
                                                                                        ((x.Id == 0
                                                                                                && x.Backup.ArchiveName == version.Version.Backup.ArchiveName
                                                                                                && x.File.Name == version.Version.File.Name
                                                                                                && x.File.ParentFolder.FullPath == version.Version.File.ParentFolder.FullPath)
                                                                                        ||
                                                                                            (x.Id != 0
                                                                                                && x.Id == version.Version.Id))).FirstOrDefault();

                            if (fileVersionToAdd == null)
                            {
                                vm.VMIndexManagement.RestoreList.Add(version.Version);
                            }
                        }
                    }
                    
                    DataRestoreSummary view = new DataRestoreSummary();
                    view.VM = this.Caller;
                    ViewBase.ChangeMainView(view, true);
                }
                else
                {
                    // Any other caller type is cleared, and the method runs again through the
                    // no-caller branch, which starts a new restore.
                    this.Caller = null;
                    this.ValidateContentSelection(o);
                }

             }
        }

        /// <summary>
        /// Returns to the list view of the caller when there is one, otherwise to the home view.
        /// The search text is cleared first so the next visit starts unfiltered.
        /// </summary>
        private void CancelContentSelection(object o)
        {
            // Clean search text area
            this.SearchConstraint = string.Empty;

            if (this.Caller != null)
            {
                BrowseArchiveListView view = new BrowseArchiveListView();
                view.VM = this.Caller;
                ViewBase.ChangeMainView(view, true);
            }
            else
            {
                Home view = new Home();
                view.VM = new HomeViewModel();
                ViewBase.ChangeMainView(view, true);
            }
        }

        private void OpenBack(object o)
        {
            // Clean current path
            this.ArchivePath = string.Empty;

            // Clean search text area
            this.SearchConstraint = string.Empty;

            Home view = new Home();
            view.VM = new HomeViewModel();
            ViewBase.ChangeMainView(view, true);
        }

        /// <summary>
        /// Raising the notification makes the view read ArchivedFiles again, which applies the
        /// current search text and unchecks every item.
        /// </summary>
        private void Search(object o)
        {
            // Build criteria given the selections
            this.OnPropertyChanged("ArchivedFiles");
        }
    }
}
