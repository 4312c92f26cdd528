/*
 * Searches every ready drive except the recovery and recovery image partitions for archive folders
 * and lists them newest first so the user can pick one to browse. A BackgroundWorker runs the
 * search: DoWork starts one thread per remaining drive, and each thread walks its directory tree
 * to a fixed depth, collecting into its own ObjectResultState. DoWork then joins all the threads
 * and merges their lists into searchResult, which RunWorkerCompleted sorts into Archives, showing
 * a warning when it is empty. Validation hands the first checked archive to the shared
 * BrowseArchiveContentViewModel; cancel returns to the view model set through Caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Threading;
using System.IO;
using System.Xml.Linq;
using System.Globalization;

using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using STUIViews.Restore.DataRestore;
using STCommonData;
using STUICore.Logging;
using STUICore.Core;

namespace WeldeVia.Implementation.Restore.Data
{
    public class BrowseArchiveListViewModel : ViewModelBase
    {
        /// <summary>
        /// Deepest depth passed to WalkDirectoryTreeEx. The drive root is walked at depth 0, and a
        /// call at depth 4 lists its subfolders without descending, so folders up to five levels
        /// below the root are examined. In C:\a\b\c\d\e, the folder e is reached by the depth-4
        /// call.
        /// </summary>
        private const int SearchMaxDepth = 4;

        /// <summary>
        /// Reused for every refresh; IsBusy both blocks overlapping runs and decides the spinner
        /// visibility.
        /// </summary>
        private readonly BackgroundWorker bgWorker;

        /// <summary>
        /// Filled by DoWork and read by RunWorkerCompleted; reused across refreshes by clearing it.
        /// </summary>
        private List<ArchiveReference> searchResult;

        private ViewModelBase caller;

        private string backLabel;

        private Visibility warningMessageVisibility = Visibility.Collapsed;
        private string warningMessage = string.Empty;

        private List<ArchiveReference> archives;

        public BrowseArchiveListViewModel()
        {
            ValidateContentSelectionCommand = new DelegateCommand<object>(ValidateContentSelection, OnCanValidateContentSelection);
            CancelContentSelectionCommand = new DelegateCommand<object>(CancelContentSelection, OnCanCancelContentSelection);
            RefreshArchivesListCommand = new DelegateCommand<object>(RefreshArchivesList, OnCanRefreshArchivesList);
            OpenBackCommand = new DelegateCommand<object>(OpenBack, OnCanOpenBack);

            // Check and uncheck both route to the same handler.
            IsCheckedCommand = new DelegateCommand<object>(OpenIsCheckedCommand);
            IsUnCheckedCommand = new DelegateCommand<object>(OpenIsCheckedCommand);

            // build worker using default settings.
            bgWorker = new BackgroundWorker();
            bgWorker.WorkerSupportsCancellation = true;
            // define job handlers...
            bgWorker.DoWork += BgWorkerDoWork;
            bgWorker.RunWorkerCompleted += BgWorkerRunWorkerCompleted;

            // The search starts as soon as the view model is built.
            RefreshArchivesList(null);
        }

        public global::System.Windows.Input.ICommand ValidateContentSelectionCommand { get; private set; }

        public global::System.Windows.Input.ICommand CancelContentSelectionCommand { get; private set; }

        public global::System.Windows.Input.ICommand RefreshArchivesListCommand { get; private set; }

        public global::System.Windows.Input.ICommand OpenBackCommand { get; private set; }

        public global::System.Windows.Input.ICommand IsCheckedCommand { get; private set; }

        public global::System.Windows.Input.ICommand IsUnCheckedCommand { get; private set; }

        public ViewModelBase Caller
        {
            get { return caller; }
            set
            {
                caller = value;

                // A null caller, or any caller other than the index content view model, gets the
                // second label key.
                if (caller is IndexContentViewModel)
                {
                    BackLabel = TranslateFrmk.GenericTranslateManager.GetInstance().getValueByKey("IDS_DS_005");
                }
                else
                {
                    BackLabel = TranslateFrmk.GenericTranslateManager.GetInstance().getValueByKey("IDS_DS_004");
                }
            }
        }

        public string BackLabel
        {
            get
            {
                return backLabel;
            }

            set
            {
                if (value != backLabel)
                {
                    backLabel = value;
                    OnPropertyChanged("BackLabel");
                }
            }
        }

        public List<ArchiveReference> Archives
        {
            // Created lazily, so Archives never returns null.
            get { return archives ?? (archives = new List<ArchiveReference>()); }
            set
            {
                archives = value;
                OnPropertyChanged("Archives");
            }
        }

        public Visibility IsBusySpinnerVisibility
        {
            get
            {
                // Computed on each read, so the screen updates only when IsBusySpinnerVisibility
                // is raised, which DoWork and RunWorkerCompleted both do.
                if (!bgWorker.IsBusy)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility WarningMessageVisibility
        {
            get { return warningMessageVisibility; }

            set
            {
                warningMessageVisibility = value;
                OnPropertyChanged("WarningMessageVisibility");
            }
        }

        public string WarningMessage
        {
            get { return warningMessage; }

            set
            {
                if (value != warningMessage)
                {
                    warningMessage = value;
                    OnPropertyChanged("WarningMessage");
                }
            }
        }

        public bool EnableNextStep
        {
            get
            {
                bool enable = false;
                if (Archives != null)
                {
                    // A null IsSelected counts as unchecked; one checked archive is enough to
                    // enable the next step.
                    if (Archives.Any(item => item.IsSelected != null && item.IsSelected.Value))
                    {
                        enable = true;
                    }
                }
                return enable;
            }
        }

        private static void OpenBack(object o)
        {
            STUIViews.Home homeView = new STUIViews.Home();
            homeView.VM = new HomeViewModel();
            ViewBase.ChangeMainView(homeView, true);
        }

        private static bool OnCanValidateContentSelection(object o)
        {
            return true;
        }

        private static bool OnCanCancelContentSelection(object o)
        {
            return true;
        }

        private static bool OnCanRefreshArchivesList(object o)
        {
            return true;
        }

        private static bool OnCanOpenBack(object o)
        {
            return true;
        }

        private void OpenIsCheckedCommand(object o)
        {
            // Archives is a plain List, so checking an item raises nothing on its own; this
            // re-raises EnableNextStep so the binding re-reads it.
            OnPropertyChanged("EnableNextStep");
        }

        private void ValidateContentSelection(object o)
        {
            ArchiveReference item = null;

            try
            {
                // If several archives are checked, only the first is taken. An exception is logged
                // and leaves item null, so no navigation happens.
                item = Archives.FirstOrDefault(x => x.IsSelected.HasValue && x.IsSelected.Value);
            }
            catch (Exception ex)
            {
                STUICore.Logging.UILoger.Log("Unable to select archive " + ex.Message, LogLevelEnum.ERROR);
            }
            
            if (item != null)
            {
                // The shared content view model gets this instance as its caller before
                // SetArchiveToExplore returns the view model bound to the new view.
                STCommonData.GenericPatterns.Singleton<BrowseArchiveContentViewModel>.Instance.Caller = this;

                BrowseArchiveContentView browseArchiveContentView = new BrowseArchiveContentView();
                browseArchiveContentView.VM = STCommonData.GenericPatterns.Singleton<BrowseArchiveContentViewModel>.Instance.SetArchiveToExplore(item);
                
                ViewBase.ChangeMainView(browseArchiveContentView, true);
            }
        }

        private void CancelContentSelection(object o)
        {
            if (Caller != null)
            {
                // An index content caller is told about this view model through SetCaller before
                // being shown again. Other callers are shown directly in a
                // DataIndexRestoreContentView, and with no caller the user goes to the home view.
                if (Caller is IndexContentViewModel)
                {
                    IndexContentViewModel vm = (IndexContentViewModel)Caller;
                    vm.SetCaller(this);
                    DataIndexRestoreContentView view = new DataIndexRestoreContentView();
                    view.VM = vm;
                    ViewBase.ChangeMainView(view, true);
                }
                else
                {
                    STUIViews.Restore.DataRestore.DataIndexRestoreContentView view = new STUIViews.Restore.DataRestore.DataIndexRestoreContentView();

                    view.VM = Caller;
                    ViewBase.ChangeMainView(view, true);
                }
            }
            else
            {
                STUIViews.Home homeView = new STUIViews.Home();
                homeView.VM = new HomeViewModel();
                ViewBase.ChangeMainView(homeView, true);
            }
        }

        private void RefreshArchivesList(object o)
        {
            // A refresh during a running search is ignored; otherwise Archives is reset to an
            // empty, notified list before the worker starts.
            if (!bgWorker.IsBusy)
            {
                Archives = new List<ArchiveReference>();
                bgWorker.RunWorkerAsync();
            }
        }

			#region BackGroundHandling Methods
			void BgWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
			{
				// The list is cleared and then replaced; sorting by ArchiveDate descending puts
				// the newest archive first.
				Archives.Clear();
				Archives = searchResult.OrderByDescending(x => x.ArchiveDate).ToList();
				// The worker no longer reports busy at this point, so the spinner collapses.
				OnPropertyChanged("IsBusySpinnerVisibility");

				UILoger.LogStringFormatted(LogLevelEnum.IFO, "Archives displayed: {0}", Archives.Count);

				// Only an empty result sets the warning text and makes it visible.
				if (Archives.Count == 0)
				{
					WarningMessage = TranslateFrmk.GenericTranslateManager.GetInstance().getValueByKey("IDS_REST_022");
					WarningMessageVisibility = Visibility.Visible;
				}
			}

			void BgWorkerDoWork(object sender, DoWorkEventArgs e)
			{
				// Runs on the worker thread; IsBusy is true here, so the raised spinner visibility
				// reads as visible.
				WarningMessage = string.Empty;
				OnPropertyChanged("IsBusySpinnerVisibility");

				if (searchResult == null)
				{
					searchResult = new List<ArchiveReference>();
				}
				else
				{
					searchResult.Clear();
				}

				Archives.Clear();

                // Called with false before the drives are scanned and with true after all search
                // threads have finished.
                STUIComponents.SystemRestore.RestoreHandler.ProtectAllSystemDiskPartitions(false);

				Queue<Thread> lunchedThreadQueue = new Queue<Thread>();
				List<ObjectResultState> launchedThreadResultList = new List<ObjectResultState>();


				foreach (DriveInfo diskInfo in DriveInfo.GetDrives())
				{
					if (!diskInfo.IsReady)
					{
						UILoger.Log("Skip Device " + diskInfo.RootDirectory + "is not ready", LogLevelEnum.ERROR);

						continue;
					}

					// Drives whose root path starts with the recovery partition or recovery image
					// partition letter path are not searched.
					if (diskInfo.RootDirectory.FullName.StartsWith(SystemEnvironment.GetInstance().RecoveryPartition.GetLetterPath()) || diskInfo.RootDirectory.FullName.StartsWith(SystemEnvironment.GetInstance().RecoveryImagePartition.GetLetterPath()))
					{
						continue;
					}
					
						
						// Each thread writes only to its own state object's ResultRange, so the
						// threads share no list and need no locking.
						var state = new ObjectResultState { CurrentDriveInfo = diskInfo };

						Thread currentDriveSearchThread = new Thread(new ParameterizedThreadStart(LaunchSearch));

						lunchedThreadQueue.Enqueue(currentDriveSearchThread);
						launchedThreadResultList.Add(state);

						currentDriveSearchThread.Start(state);
				}

				// Joining every thread before reading any result guarantees that each ResultRange
				// is complete. Merging in launchedThreadResultList order keeps drive enumeration
				// order until the final sort.
				while (lunchedThreadQueue.Count > 0)
				{
					var t = lunchedThreadQueue.Dequeue();
					t.Join();
				}

				foreach (ObjectResultState result in launchedThreadResultList)
				{
					searchResult.AddRange(result.ResultRange);
				}

				UILoger.Log("Archives found: " + searchResult.Count.ToString(CultureInfo.InvariantCulture));

                STUIComponents.SystemRestore.RestoreHandler.ProtectAllSystemDiskPartitions(true);
			}

			private void LaunchSearch(object state)
			{
				// The state is cast with as, so any other object type runs no search and leaves
				// ResultRange unset.
				var objectResultState = state as ObjectResultState;
				if (objectResultState != null)
				{
					var resultRangeForCurrentDisk = new List<ArchiveReference>();
					WalkDirectoryTreeEx(objectResultState.CurrentDriveInfo.RootDirectory, 0, ref resultRangeForCurrentDisk);

					objectResultState.ResultRange = resultRangeForCurrentDisk;
				}
			}

			string GetXmlAttributeValue(XElement xDoc, string attrName)
			{
				// A null element, an empty name or a missing attribute all return an empty string,
				// so callers test only for emptiness.
				if (xDoc == null || string.IsNullOrEmpty(attrName))
				{
					return string.Empty;
				}

				var attr = xDoc.Attribute(attrName);

				if (attr == null)
				{
					return string.Empty;
				}

				return attr.Value;
			}

			/// <summary>
			/// Returns true only when BASE.xml in dirPath carries all six date and time attributes
			/// and a DateTime can be built from them; otherwise ArchiveDateTime stays MinValue.
			/// </summary>
			bool GetBaseXmlInformation(string dirPath, out DateTime ArchiveDateTime)
			{
				bool hasProperBase = false;
				ArchiveDateTime = DateTime.MinValue;
				try
				{
					string ffbpath = Path.Combine(dirPath, "BASE.xml");
					if (global::System.IO.File.Exists(ffbpath))
					{
						UILoger.Log("File " + ffbpath + "exists", LogLevelEnum.IFO);

						Stream stream = null;
						using (stream = new FileStream(ffbpath, FileMode.Open, FileAccess.Read, FileShare.Inheritable))
						{
							if (stream.CanRead)
							{
								// DTDs are ignored and no XmlResolver is set, so no external
								// entities or documents are fetched during the load.
								var xDoc = XDocument.Load(global::System.Xml.XmlReader.Create(stream, new global::System.Xml.XmlReaderSettings { DtdProcessing = global::System.Xml.DtdProcessing.Ignore, XmlResolver = null }));
								if (xDoc != null && xDoc.Root != null)
								{
									string year = GetXmlAttributeValue(xDoc.Root, "Year");
									string month = GetXmlAttributeValue(xDoc.Root, "Month");
									string day = GetXmlAttributeValue(xDoc.Root, "Day");
									string Hour = GetXmlAttributeValue(xDoc.Root, "Hour");
									string Minute = GetXmlAttributeValue(xDoc.Root, "Minute");
									string Second = GetXmlAttributeValue(xDoc.Root, "Second");

									if (!string.IsNullOrEmpty(year)
										&& !string.IsNullOrEmpty(month)
										&& !string.IsNullOrEmpty(day)
										&& !string.IsNullOrEmpty(Hour)
										&& !string.IsNullOrEmpty(Minute)
										&& !string.IsNullOrEmpty(Second))
									{
										// A value that fails to parse becomes 0.
										int yearvalue = 0;
										int.TryParse(year, out yearvalue);
										int monthvalue = 0;
										int.TryParse(month, out monthvalue);
										int dayvalue = 0;
										int.TryParse(day, out dayvalue);

										int hourvalue = 0;
										int.TryParse(Hour, out hourvalue);

										int minutevalue = 0;
										int.TryParse(Minute, out minutevalue);

										int secondvalue = 0;
										int.TryParse(Second, out secondvalue);
										// Year, month and day must be positive, while a zero hour,
										// minute or second is accepted. An out-of-range value such
										// as Month 13 makes the DateTime constructor throw; the
										// catch below logs it and the method returns false.
										if (yearvalue > 0 && monthvalue > 0 && dayvalue > 0)
										{
											ArchiveDateTime = new DateTime(yearvalue, monthvalue, dayvalue, hourvalue, minutevalue, secondvalue);
											hasProperBase = true;
										}
									}
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					// Unreadable files, malformed XML and invalid dates all end here and yield
					// false.
					UILoger.Log("Unable to load Base.xml " + ex.Message, LogLevelEnum.ERROR);
				}
				return hasProperBase;
			}

			void WalkDirectoryTreeEx(global::System.IO.DirectoryInfo root, int depth, ref List<ArchiveReference> resultRange)
			{
				// The try covers the whole loop. An exception on one subfolder, such as a denied
				// GetFiles, skips its remaining siblings at this level. Errors in deeper calls are
				// caught inside those calls and never reach here.
				try
				{
					global::System.IO.DirectoryInfo[] subDirs = root.GetDirectories();
					
					foreach (global::System.IO.DirectoryInfo dirInfo in subDirs)
					{
						// Reparse points such as junctions and symbolic links are not followed, so
						// the walk cannot re-enter folders through a link.
						if ((dirInfo.Attributes & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint)
						{
							UILoger.Log("symbolic link: " + dirInfo.FullName + " => skip.. ", LogLevelEnum.ERROR);
							continue;
						}

						// Archive folders are recognised by a case-insensitive name prefix
						// (USERDIFF., PROFILE or FFBDIFF); the chained checks leave at most one
						// flag true.
						bool isUserDiff = dirInfo.Name.StartsWith("USERDIFF.", StringComparison.InvariantCultureIgnoreCase);
						bool isProfile = false;
						bool isFFB = false;
						if (!isUserDiff)
						{
							isProfile = dirInfo.Name.StartsWith("PROFILE", StringComparison.InvariantCultureIgnoreCase);
						}
						if (!isProfile)
						{
							isFFB = dirInfo.Name.StartsWith("FFBDIFF", StringComparison.InvariantCultureIgnoreCase);
						}
							
						
						if (isUserDiff || isProfile || isFFB)
						{
							// A prefixed folder counts as an archive only if it directly holds at
							// least one .inp file.
							FileInfo[] incFileList = dirInfo.GetFiles("*.inp");
							if (incFileList.Length > 0)
							{
								ArchiveReference newArchive = new ArchiveReference { ArchiveFolderPath = dirInfo.FullName, ArchiveDescription = dirInfo.FullName };

								DateTime archiveXmlTimeStamp;
								if (GetBaseXmlInformation(dirInfo.FullName, out archiveXmlTimeStamp))
								{
									newArchive.ArchiveDate = archiveXmlTimeStamp;
								}
								else
								{
									UILoger.Log("Use Archive File Date", LogLevelEnum.ERROR);
									// Without a usable BASE.xml, the later of the first .inp
									// file's two timestamps is used: created at 10:00 and last
									// written at 11:00 gives 11:00.
									newArchive.ArchiveDate = incFileList[0].CreationTime < incFileList[0].LastWriteTime ? incFileList[0].LastWriteTime : incFileList[0].CreationTime;
								}
								
								newArchive.SourceVolumeRoot = string.Empty;
								// The folder path set as the description above is replaced here.
								// USERDIFF folders get one translated text, PROFILE and FFBDIFF
								// folders the other.
								newArchive.ArchiveDescription = TranslateFrmk.GenericTranslateManager.Instance.getValueByKey(isUserDiff ? "IDS_BACK_001" : "IDS_BACK_067");

								//Ticket #2711 - check to avoid double entry
								if (!(resultRange.Any(
										x => x.ArchiveFolderPath == newArchive.ArchiveFolderPath
											 && x.ArchiveDescription == newArchive.ArchiveDescription
											 && x.ArchiveDate == newArchive.ArchiveDate)))
								{
									UILoger.Log(string.Format(CultureInfo.InvariantCulture, "new Archive {0} {1}", newArchive.ArchiveFolderPath, newArchive.ArchiveDate), LogLevelEnum.IFO);
									resultRange.Add(newArchive);
								}

								// Among recognised archives, only PROFILE folders are searched
								// further, so archives nested inside them are found too.
								if (isProfile)
								{
									if (depth + 1 <= SearchMaxDepth)
									{
										this.WalkDirectoryTreeEx(dirInfo, depth + 1, ref resultRange);
									}
								}
							}
							else
							{
								// A prefixed folder without .inp files is searched further like an
								// ordinary folder, within the depth limit.
								if (depth + 1 <= SearchMaxDepth)
								{
									this.WalkDirectoryTreeEx(dirInfo, depth + 1, ref resultRange);
								}

							}
						}
						else
						{
							if (depth + 1 <= SearchMaxDepth)
							{
								this.WalkDirectoryTreeEx(dirInfo, depth + 1, ref resultRange);
							}
						}
					}
				}
				catch (Exception ex)
				{
					UILoger.Log("Error during search " + ex.Message, LogLevelEnum.ERROR);
				}
			}
			#endregion

				#region Embedded Types
				/// <summary>
				/// Pairs the drive a search thread scans with the list that thread produces; DoWork
				/// reads it only after joining the thread.
				/// </summary>
				private class ObjectResultState
				{
					public DriveInfo CurrentDriveInfo { get; set; }
					public List<ArchiveReference> ResultRange { get; set; }
				}
				#endregion
		}
}
