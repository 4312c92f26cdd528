/*
 * Backs the screen where files and folders are picked for a backup profile and sends the user on
 * to the next view. Each constructor wires the three commands and then calls LoadContentInfo,
 * which locks the UI, loads a stored profile if none was given, builds the exclusion list and
 * writes file paths into the shared WorkContext settings. ValidateContentSelection takes the
 * selection from the item view model passed as the command parameter and stores it in the profile.
 * It then either opens a new main view, or saves the profile and returns to the view given at
 * construction. CancelContentSelection does the same navigation without storing or saving
 * anything.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using STUIMvvmCommon.ViewModel;
using System.Windows.Input;
using STUIMvvmCommon.View;
using STUICore.Core;
using STUICore.Logging;
using STUIComponents.DataBackup;
using eu_me_Class_Lib.IViewModel;
using STUIViews.Backup.CDP;
using STUICore.Backup.Cdp;
using System.Windows;

namespace WeldeVia.Implementation.Backup.CDP
{
    public class CDPContentViewModel : ViewModelBase
    {
        #region ctor
        /// <summary>
        /// With no profile and no back view, LoadContentInfo loads the stored profile, and both
        /// Validate and Cancel open a new CDPMainView.
        /// </summary>
        public CDPContentViewModel()
        {
            this.ValidateContentSelectionCommand = new DelegateCommand<object>(this.ValidateContentSelection, OnCanValidateContentSelection);
            this.CancelContentSelectionCommand = new DelegateCommand<object>(this.CancelContentSelection, OnCanCancelContentSelection);
            this.DoDefaultSelectionCommand = new DelegateCommand<object>(this.DoDefaultSelection);
            LoadContentInfo();
        }

        /// <summary>
        /// The profile is assigned before LoadContentInfo so that the stored profile is loaded only
        /// when currentProfile is null.
        /// </summary>
        public CDPContentViewModel(CDPProfileInfo currentProfile)
        {
            ProfileInfo = currentProfile;
            this.ValidateContentSelectionCommand = new DelegateCommand<object>(this.ValidateContentSelection, OnCanValidateContentSelection);
            this.CancelContentSelectionCommand = new DelegateCommand<object>(this.CancelContentSelection, OnCanCancelContentSelection);
            this.DoDefaultSelectionCommand = new DelegateCommand<object>(this.DoDefaultSelection);
            LoadContentInfo();
        }

        /// <summary>
        /// Supplying a back view switches Validate to the branch that saves the profile and returns
        /// to this view.
        /// </summary>
        public CDPContentViewModel(ViewBase targetBackView)
        {
            this.backToView = targetBackView;
            this.ValidateContentSelectionCommand = new DelegateCommand<object>(this.ValidateContentSelection, OnCanValidateContentSelection);
            this.CancelContentSelectionCommand = new DelegateCommand<object>(this.CancelContentSelection, OnCanCancelContentSelection);
            this.DoDefaultSelectionCommand = new DelegateCommand<object>(this.DoDefaultSelection);
            LoadContentInfo();
        }

        #endregion
        /// <summary>
        /// This field decides the navigation branch in both ValidateContentSelection and
        /// CancelContentSelection: null means a new main view, non-null means save (on validate)
        /// and go back.
        /// </summary>
        private readonly ViewBase backToView = null;
        private CDPProfileInfo profileInfo = null;
        private List<string> additionalExclusions = null;

        #region commands
        public ICommand ValidateContentSelectionCommand { get; private set; }
        public ICommand CancelContentSelectionCommand { get; private set; }
        public ICommand DoDefaultSelectionCommand { get; private set; }
        #endregion

        #region properties
        public CDPProfileInfo ProfileInfo
        {
            get
            {
                return profileInfo;
            }
            set
            {
                profileInfo = value;
                this.OnPropertyChanged("ProfileInfo");
            }
        }

        /// <summary>
        /// This is set to true only by DoDefaultSelection, and nothing in this class sets it back
        /// to false.
        /// </summary>
        private bool isDoDefaultSelection = false;
        public bool IsDoDefaultSelection
        {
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
        /// Holds the two recovery partition letter paths followed by the profile's excluded
        /// extensions, so a profile with 2 excluded extensions gives a list of 4.
        /// </summary>
        public List<string> AdditionalExclusions
        {
            get
            {
                return additionalExclusions;
            }
            set
            {
                additionalExclusions = value;
                this.OnPropertyChanged("AdditionalExclusions");
            }
        }

        #endregion
        #region can methods
        /// <summary>
        /// Returns true unconditionally, so the validate and cancel commands are never disabled.
        /// </summary>
        private static bool OnCanValidateContentSelection(object o)
        {
            return true;
        }

        private static bool OnCanCancelContentSelection(object o)
        {
            return true;
        }
        #endregion

        #region methods / actions    
        /// <summary>
        /// The UI lock taken here is released only by ValidateContentSelection when the selection
        /// is accepted, or by CancelContentSelection.
        /// </summary>
        private void LoadContentInfo()
        {
            ViewBase.LockUI(true);

            if (ProfileInfo == null)
            {
                ProfileInfo = CDPProfileManagement.LoadProfileInfo();
            }
            List<string> additionalExclusionTree = new List<string>{
                SystemEnvironment.GetInstance().RecoveryPartition.GetLetterPath(),
                SystemEnvironment.GetInstance().RecoveryImagePartition.GetLetterPath()
            };
            foreach (string drv in additionalExclusionTree)
            {
                UILoger.LogStringFormatted(STUICore.Logging.LogLevelEnum.MAX, "TreeView Drive Exclusion: {0}", drv);
            }

            // AddRange throws on a null collection, so an empty list is put on the profile first;
            // the profile keeps that empty list afterwards.
            if (ProfileInfo.ExcludedExtensions == null)
            {
                ProfileInfo.ExcludedExtensions = new List<string>();
            }
            // The extensions are copied into a new list, so this does not change the profile's own
            // ExcludedExtensions list.
            additionalExclusionTree.AddRange(ProfileInfo.ExcludedExtensions);
            AdditionalExclusions = additionalExclusionTree;

            // Stores four string values under fixed keys in the process-wide WorkContext settings,
            // each time a content view model is built.
            STCommonData.Context.WorkContext.Instance.ContextSettings["ExcludeFilePath"] = DataBackupHandler.GetExclusionsFilePath();
            STCommonData.Context.WorkContext.Instance.ContextSettings["ProfileFilePath"] = CDPProfileManagement.GetProfilesFolderPath();
            STCommonData.Context.WorkContext.Instance.ContextSettings["BasePreselectFilePath"] = DataBackupHandler.GetBasePreselectionFilePath();
            STCommonData.Context.WorkContext.Instance.ContextSettings["ProfileName"] = "CDPProfile.xml";
        }

        /// <summary>
        /// Check filters
        /// </summary>
        /// <returns></returns>
        private bool CheckFilter()
        {
            // Returns true when at least one content category flag is set;
            // ValidateContentSelection uses this to accept an empty file selection.
            return (ProfileInfo.IsPicture || ProfileInfo.IsAudio || ProfileInfo.IsVideo || ProfileInfo.IsDocument || ProfileInfo.IsEmail || ProfileInfo.IsFinancial);
        }

        /// <summary>
        /// Counts a file once for each library group in LibraryMSList whose folders match it,
        /// adding to the counter named by the group key. Groups named other than Pictures, Videos,
        /// Documents or Music are ignored. For example, a path under a folder listed for "Pictures"
        /// adds 1 to nbPic.
        /// </summary>
        private void CheckIfIsInLib(string file, ref long nbDoc, ref long nbPic, ref long nbMov, ref long nbMusic)
        {
            //liste msl pour avoir les fichiers des librairies graphiques
            var dicLibrairies = eu_me_UserControlWPF.Core.NodeInformationHelper.GetInstance.LibraryMSList;
            foreach (var kvp in dicLibrairies)
            {
                var libraries = kvp.Value;

                // This is a substring test on the full path, not a check of parent folders. A file
                // matching several folders in the same group still adds only 1.
                var isInLib = libraries.FirstOrDefault(x => file.Contains(x.FileInfo.FullName));

                if (isInLib != null)
                {
                    switch (kvp.Key.Name)
                    {
                        case "Pictures":
                            nbPic += 1;
                            break;
                        case "Videos":
                            nbMov += 1;
                            break;
                        case "Documents":
                            nbDoc += 1;
                            break;
                        case "Music":
                            nbMusic += 1;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Sums size and counts for every file in the selection, with each directory expanded to
        /// all files in its subfolders. Each file's size is added and the file is checked against
        /// the libraries. The totals are written into the pulse info and saved.
        /// </summary>
        private void UpdatePulse(List<FileSystemInfo> selectedItems)
        {
            long ffbsize = 0;
            long filesCount = 0;
            long nbDoc = 0;
            long nbPic = 0;
            long nbMov = 0;
            long nbMusic = 0;

            // 260 is the classic Windows path length limit. Files with longer paths are skipped
            // entirely: no size, no count and no library check.
            const int MAX_PATH = 260;
            try
            {
                foreach (FileSystemInfo fsi in selectedItems)
                {
                    try
                    {
                        if ((fsi.Attributes & FileAttributes.Directory) != FileAttributes.Directory)
                        {
                            if (fsi.FullName.Length < MAX_PATH)
                            {

                                try
                                {
                                    // When the length cannot be read, continue skips the library
                                    // check and the count, so size, file count and library counts
                                    // stay consistent.
                                    ffbsize += new FileInfo(fsi.FullName).Length;
                                }
                                catch (Exception)
                                {
                                    continue;
                                }
                                CheckIfIsInLib(fsi.FullName, ref nbDoc, ref nbPic, ref nbMov, ref nbMusic);  //test if is in library for Music&Pics&Movies
                                ++filesCount;
                            }


                        }
                        else
                        {
                            // If enumerating any subfolder throws, the exception reaches the catch
                            // below, and that whole directory item adds nothing to the totals.
                            string[] files = Directory.GetFiles(fsi.FullName, "*.*", SearchOption.AllDirectories);

                            foreach (string f in files)
                            {
                                if (f.Length < MAX_PATH)
                                {
                                    try
                                    {
                                        ffbsize += new FileInfo(f).Length;
                                    }
                                    catch (Exception)
                                    {
                                        continue;

                                    }
                                    CheckIfIsInLib(f, ref nbDoc, ref nbPic, ref nbMov, ref nbMusic);  //test if is in library for Music&Pics&Movies
                                    ++filesCount;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The catch is per item, so one failing item is logged and the loop moves
                        // on to the next.
                        UILoger.Log(ex.Message);
                    }

                }
                UILoger.Log("NB PIC : " + nbPic);
                UILoger.Log("NB MOVIE : " + nbMov);
                UILoger.Log("NB DOC : " + nbDoc);
                UILoger.Log("NB MUSIC : " + nbMusic);

                // These are written only after the whole loop, so a failure in an earlier step
                // leaves the previous pulse values unchanged.
                STUICore.Pulse.PulseXmlManager.GetInstance().PulseInfo.FfbSize = ffbsize;
                STUICore.Pulse.PulseXmlManager.GetInstance().PulseInfo.FfbNbFiles = filesCount;
                STUICore.Pulse.PulseXmlManager.GetInstance().PulseInfo.FfbNbDocs = nbDoc;
                STUICore.Pulse.PulseXmlManager.GetInstance().PulseInfo.FfbNbMovies = nbMov;
                STUICore.Pulse.PulseXmlManager.GetInstance().PulseInfo.FfbNbMusics = nbMusic;
                STUICore.Pulse.PulseXmlManager.GetInstance().PulseInfo.FfbNbPictures = nbPic;

                STUICore.Pulse.PulseXmlManager.GetInstance().SavePulseInfo();

                // This is true when the selection has at least one item, even if every file in it
                // was skipped.
                ProfileInfo.IsMultiplefiles = (selectedItems.Count > 0);
            }
            catch (Exception e)
            {
                UILoger.Log(e.Message + " - " + e.StackTrace);
            }
        }

        /// <summary>
        /// An empty selection is rejected only when no category filter is set. For example, 0 files
        /// with IsPicture true is accepted, and ListFiles becomes the empty list. If the parameter
        /// is not an IItemViewModel, the profile is left as it is and navigation goes ahead.
        /// </summary>
        private void ValidateContentSelection(object o)
        {
            IItemViewModel selectedItemViewModel = o as IItemViewModel;

            bool isSelectionOk = true;

            List<FileSystemInfo> listSelectedFSI = null;
            List<FileSystemInfo> listNotInDestinationFSI = null;
            if (selectedItemViewModel != null)
            {
                // Both lists are filled through ref; only the selected list is used here.
                selectedItemViewModel.GetSelectedItems(ref listSelectedFSI, ref listNotInDestinationFSI);

                if (listSelectedFSI.Count == 0 && !CheckFilter()/*If no filter is checked, ignore this checking*/)
                {
                    isSelectionOk = false;
                }

                if (isSelectionOk)
                {
                    ProfileInfo.ListFiles = listSelectedFSI;
                    ProfileInfo.IsMultiplefiles = true;
                }
            }

            if (isSelectionOk)
            {
                // Releases the lock taken in LoadContentInfo before changing view.
                ViewBase.UnLockUI();

                // Without a back view, the profile is handed to a new main view model and is not
                // saved here.
                if (backToView == null)
                {
                    CDPMainView cdpMainView = new CDPMainView();
                    cdpMainView.VM = new CDPMainViewModel(ProfileInfo);
                    ViewBase.ChangeSubView(cdpMainView, true);
                }
                else
                {
                    // The profile is saved before UpdatePulseInformation is called.
                    CDPProfileManagement.SaveProfileInfo(ProfileInfo);

                    CDPProfileManagement.UpdatePulseInformation();

                    try
                    {
                        // The serial of the volume holding the destination is written with
                        // invariant culture. A missing destination is logged at TRACE level and
                        // other errors at FORCED level, and neither one stops the navigation
                        // below.
                        if (global::System.IO.Directory.Exists(ProfileInfo.DestinationFolder))
                        {
                            VolumeDataEx vde = new VolumeDataEx();
                            vde.Initialize(global::System.IO.Path.GetPathRoot(ProfileInfo.DestinationFolder));
                            RegistryHelper.WriteInRegistryDataSafe("CDPTargetMediaEx", vde.VolumeSN.ToString(global::System.Globalization.CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            UILoger.Log("Unable to get Volume Information ! target is not available : " + ProfileInfo.DestinationFolder, STUICore.Logging.LogLevelEnum.TRACE);
                        }
                    }
                    catch (Exception ex)
                    {
                        UILoger.Log("Unable to get Volume Information ! " + ex.Message, STUICore.Logging.LogLevelEnum.FORCED);
                    }
                    
                    //End of pulse component
                    ViewModelBase vmb = backToView.DataContext as ViewModelBase;
                    if (vmb != null)
                        vmb.RefreshDataContent();
                    ViewBase.ChangeSubView(backToView, true);
                }
            }
            else
            {
                // On rejection a translated error message is shown, the view stays as it is and
                // the UI lock is kept.
                ViewModelFactory.ShowMessageBox(TranslateFrmk.GenericTranslateManager.GetInstance().getValueByKey("IDS_ERR_001"), STUIMvvmCommon.Service.MessageBoxButton.OK, null);
            }
        }

        /// <summary>
        /// Nothing is saved on this path. The profile is left untouched because only Validate
        /// writes ListFiles.
        /// </summary>
        private void CancelContentSelection(object o)
        {
            ViewBase.UnLockUI();
            if (backToView == null)
            {
                CDPMainView cdpMainView = new CDPMainView();
                cdpMainView.VM = new CDPMainViewModel(ProfileInfo);
                ViewBase.ChangeSubView(cdpMainView, true);
            }
            else
            {
                ViewModelBase vmb = backToView.DataContext as ViewModelBase;
                if(vmb != null)
                    vmb.RefreshDataContent();
                ViewBase.ChangeSubView(backToView, true);
            }
        }

        /// <summary>
        /// The command parameter itself is passed on to DoDefaultPreSelectionItem. A parameter that
        /// is not an IItemViewModel does nothing and leaves the flag unchanged.
        /// </summary>
        private void DoDefaultSelection(object o)
        {
            IItemViewModel selectedItemViewModel = o as IItemViewModel;

            if (selectedItemViewModel != null)
            {
                IsDoDefaultSelection = true;

                selectedItemViewModel.DoDefaultPreSelectionItem(o);
            }
        }

        #endregion
    }
}
