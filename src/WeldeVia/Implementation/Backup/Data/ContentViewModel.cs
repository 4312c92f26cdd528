/*
 * Backs a backup content-selection screen. On construction it builds a list of drives to exclude
 * (recovery, recovery image and, when it can get a letter, the ESP partition), loads the saved
 * profile and publishes the exclusion, preselection, profile folder and profile name paths into
 * the shared WorkContext settings. Three commands drive it: validate copies the tree's selected
 * items into the profile, saves it, updates pulse data and navigates away; cancel navigates away
 * without saving; default selection flags the state and hands off to the item. The UI is locked
 * while loading and unlocked only on the paths that navigate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.ServiceModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using eu_me_Class_Lib.IViewModel;
using eu_me_UserControlWPF.Core;
using STCommonData.Context;


using STUICore.Backup.DataBackup;
using STUIComponents.DataBackup;


using TranslateFrmk;
using STUIMvvmCommon.View;
using ViewBase = STUIMvvmCommon.View.ViewBase;
using STUIMvvmCommon.ViewModel;
using STUIMvvmCommon.Service;

namespace WeldeVia.Implementation.Backup.Data
{
	public class ContentViewModel : ViewModelBase
	{
		/// <summary>
		/// UpdatePulse sizes only paths shorter than this; a 259-character path is counted, a
		/// 260-character one is skipped without being counted.
		/// </summary>
		private const int MAX_PATH = 260; //long-path exceptions

		/// <summary>
		/// Decides where both validate and cancel navigate: when null, a fresh DataBackupMainView
		/// is shown; otherwise this view is refreshed and shown again.
		/// </summary>
		private readonly ViewBase backToView;

		private ProfileInfo profileInfo;
		private List<string> additionalExclusions;
		/// <summary>
		/// Set only to true in the shown code, by DoDefaultSelection.
		/// </summary>
		private bool isDoDefaultSelection;

		/// <summary>
		/// Commands are created before LoadContentInfo so they exist when loading locks the UI and
		/// binds data.
		/// </summary>
		public ContentViewModel()
		{
			this.backToView = null;
			this.ValidateContentSelectionCommand = new DelegateCommand<object>(this.ValidateContentSelection, OnCanValidateContentSelection);
			this.CancelContentSelectionCommand = new DelegateCommand<object>(this.CancelContentSelection, OnCanCancelContentSelection);
			this.DoDefaultSelectionCommand = new DelegateCommand<object>(this.DoDefaultSelection);
			this.LoadContentInfo();
		}

		/// <summary>
		/// Same setup as the parameterless constructor, but validate and cancel return to the given
		/// view.
		/// </summary>
		public ContentViewModel(ViewBase targetBackView)
		{
			this.backToView = targetBackView;
			this.ValidateContentSelectionCommand = new DelegateCommand<object>(this.ValidateContentSelection, OnCanValidateContentSelection);
			this.CancelContentSelectionCommand = new DelegateCommand<object>(this.CancelContentSelection, OnCanCancelContentSelection);
			this.DoDefaultSelectionCommand = new DelegateCommand<object>(this.DoDefaultSelection);
			this.LoadContentInfo();
		}

		#region ICommands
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
        public ICommand DoDefaultSelectionCommand
		{
			get;
			private set;
		}
		#endregion

		public List<string> AdditionalExclusions
		{
			get
			{
				return this.additionalExclusions;
			}

			set
			{
				this.additionalExclusions = value;
				this.OnPropertyChanged("AdditionalExclusions");
			}
		}

		public bool IsDoDefaultSelection
		{
			get
			{
				return this.isDoDefaultSelection;
			}

			set
			{
				// Equality guard so rebinding the same value raises no notification.
				if (this.isDoDefaultSelection != value)
				{
					this.isDoDefaultSelection = value;
					this.OnPropertyChanged("IsDoDefaultSelection");
				}
			}
		}

		public ProfileInfo ProfileInfo
		{
			get
			{
				return this.profileInfo;
			}

			set
			{
				this.profileInfo = value;
				this.OnPropertyChanged("ProfileInfo");
			}
		}
		
		#region Can Commands
		/// <summary>
		/// Both commands are always executable.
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

		private void LoadContentInfo()
		{
            // The lock stays until ValidateContentSelection or CancelContentSelection calls
            // UnLockUI.
            ViewBase.LockUI(true);
		    //load additional exclusions
		    var _exclusions = new List<string>();

            _exclusions.Add(STUICore.Core.SystemEnvironment.GetInstance().RecoveryPartition.GetLetterPath());
            _exclusions.Add(STUICore.Core.SystemEnvironment.GetInstance().RecoveryImagePartition.GetLetterPath());
            // If the ESP partition has no letter yet, one attempt is made to assign it; the second
            // check leaves the ESP out of the exclusions when that attempt does not make it
            // available.
            if (!STUICore.Core.SystemEnvironment.GetInstance().EspPartition.IsAvailable)
            {
                STUICore.Core.SystemEnvironment.GetInstance().EspPartition.InitLetter();
            }
		    if (STUICore.Core.SystemEnvironment.GetInstance().EspPartition.IsAvailable)
		    {
                _exclusions.Add(STUICore.Core.SystemEnvironment.GetInstance().EspPartition.Letter);
            }

            foreach (var _s in _exclusions)
            {
                STUICore.Logging.UILoger.Log($"TreeView Drive Exclusion: {_s}");
            }
            // Assigned through the property so the change notification reaches bound views.
            AdditionalExclusions = _exclusions;

            //load profile info
            this.ProfileInfo = ProfileManagement.LoadProfileInfo();
            // Publishes file locations into the shared context settings by key.
            WorkContext.Instance.ContextSettings["ExcludeFilePath"] = DataBackupHandler.GetExclusionsFilePath();
            WorkContext.Instance.ContextSettings["BasePreselectFilePath"] = DataBackupHandler.GetBasePreselectionFilePath();
            WorkContext.Instance.ContextSettings["ProfileFilePath"] = ProfileManagement.GetProfilesFolderPath();
            // ProfileName holds the profile's file path, or an empty string when no profile was
            // loaded, so the key is always set.
            if (this.ProfileInfo != null)
            {
                WorkContext.Instance.ContextSettings["ProfileName"] = this.ProfileInfo.ProfileFilePath;
            }
            else
            {
                WorkContext.Instance.ContextSettings["ProfileName"] = string.Empty;
            }
        }

		[Obsolete]
		private bool CheckFilter()
		{
			return (this.ProfileInfo.IsPicture || this.ProfileInfo.IsAudio || this.ProfileInfo.IsVideo || this.ProfileInfo.IsDocument || this.ProfileInfo.IsEmail || this.ProfileInfo.IsFinancial);
		}

		/// <summary>
		/// For each library in LibraryMSList, checks whether any of its entries' full names occurs
		/// as a substring of the file path, and increments the counter matching the library name. A
		/// file matching several libraries increments several counters; libraries with other names
		/// are ignored. Counters are passed by ref so totals build up across calls.
		/// </summary>
		private void CheckIfIsInLib(string file, ref long nbDoc, ref long nbPic, ref long nbMov, ref long nbMusic)
		{
			var _lib = NodeInformationHelper.GetInstance.LibraryMSList;

			foreach (var _libPath in _lib)
			{
				var _l = _libPath.Value;

				var _i = _l.FirstOrDefault(u => file.Contains((u).FileInfo.FullName));
				if (_i != null)
				{
					switch (_libPath.Key.Name)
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
        /// Walks the selection to total byte size and file count, plus per-library counts, then
        /// stores them in the pulse info and saves it. Directories are expanded recursively; only
        /// their files are counted.
        /// </summary>
        private void UpdatePulse(List<FileSystemInfo> selectedItems)
        {
            //calcul files pour FFB
            long _fullSize = 0;
            long _nbFiles = 0;
            long _nbPic = 0;
            long _nbMov = 0;
            long _nbMusic = 0;
            long _nbDoc = 0;

            try
            {
                foreach (FileSystemInfo _selectedItem in selectedItems)
                {
                    try
                    {
                        // Checks the Directory attribute bit to tell folders from files.
                        if ((_selectedItem.Attributes & FileAttributes.Directory) != FileAttributes.Directory)
                        {
                            if (_selectedItem.FullName.Length < MAX_PATH)
                            {
                                try
                                {
                                    // If reading the length fails, the file is skipped entirely:
                                    // neither its size nor its library counts nor the file count
                                    // change.
                                    var _selectedSize = new FileInfo(_selectedItem.FullName).Length;
                                    _fullSize += _selectedSize;
                                }
                                catch (Exception)
                                {
                                    continue;
                                }


                                CheckIfIsInLib(_selectedItem.FullName, ref _nbDoc, ref _nbPic, ref _nbMov, ref _nbMusic);

                                _nbFiles++;
                            }
                        }
                        else
                        {
                            // Recursive listing; if it throws, this whole selected item is
                            // abandoned, the inner catch logs it, and the loop continues with the
                            // next item.
                            var _files = Directory.GetFiles(_selectedItem.FullName, "*.*", SearchOption.AllDirectories);
                            foreach (string _file in _files)
                            {
                                if (_file.Length < MAX_PATH)
                                {
                                    try
                                    {
                                        var _selectedSize = new FileInfo(_file).Length;
                                        _fullSize += _selectedSize;
                                    }
                                    catch (Exception)
                                    {
                                        continue;
                                    }

                                    CheckIfIsInLib(_file, ref _nbDoc, ref _nbPic, ref _nbMov, ref _nbMusic);

                                    _nbFiles++;
                                }
                            }
                        }
                    }
                    catch (Exception __e)
                    {
                        STUICore.Logging.UILoger.Log(__e.Message);
                    }
                }

                STUICore.Logging.UILoger.Log("NB PIC : " + _nbPic);
                STUICore.Logging.UILoger.Log("NB MOVIE : " + _nbMov);
                STUICore.Logging.UILoger.Log("NB DOC : " + _nbDoc);
                STUICore.Logging.UILoger.Log("NB MUSIC : " + _nbMusic);

                // Counters are written to the shared pulse singleton, then persisted with
                // SavePulseInfo.
                var p = STUICore.Pulse.PulseXmlManager.GetInstance().PulseInfo;
                p.FfbSize = _fullSize;
                p.FfbNbFiles = _nbFiles;
                p.FfbNbDocs = _nbDoc;
                p.FfbNbMovies = _nbMov;
                p.FfbNbMusics = _nbMusic;
                p.FfbNbPictures = _nbPic;
                STUICore.Pulse.PulseXmlManager.GetInstance().SavePulseInfo();

                // True whenever the selection list is non-empty, even if every file was skipped.
                ProfileInfo.IsMultiplefiles = selectedItems.Count > 0;

            }
            catch (Exception __e)
            {
                STUICore.Logging.UILoger.Log(__e.Message + " - " + __e.StackTrace);
            }
        }

		/// <summary>
		/// The parameter is expected to be the tree's IItemViewModel. If it is not, no selection is
		/// read and _haveSelected stays true, so the current profile is saved unchanged and
		/// navigation proceeds.
		/// </summary>
		private void ValidateContentSelection(object o)
		{
		    IItemViewModel _item = o as IItemViewModel;
			var _haveSelected = true;
			List<FileSystemInfo> _selectedItems = null;
			List<FileSystemInfo> _unselectedItems = null;
            if (_item != null)
            {
				// Fills both lists by ref; only the selected list is used.
				_item.GetSelectedItems(ref _selectedItems, ref _unselectedItems);
				// An empty selection shows an error instead of saving, and the UI lock is not
				// released on that path.
				if (_selectedItems.Count == 0)
				{
					_haveSelected = false;
				}
				else
				{
					ProfileInfo.ListFiles = _selectedItems;
					ProfileInfo.IsMultiplefiles = _selectedItems.Count > 0;
				}
			}

			if (_haveSelected)
			{
                // Unlocks before saving and navigating.
                ViewBase.UnLockUI();

                // The profile is saved before pulse information is updated.
                ProfileManagement.SaveProfileInfo(this.ProfileInfo);
				ProfileManagement.UpdatePulseInformation();
                
				// With no return view, a new main view is built with its own view model.
				if(backToView == null)
				{
                    var _dataBackupMainView = new STUIViews.Backup.DataBackup.DataBackupMainView();
                    _dataBackupMainView.VM = new DataBackupMainViewModel();
                    ViewBase.ChangeSubView(_dataBackupMainView, true);
				}
				else
				{
                    // The parent's data is refreshed before its view is shown again, so it
                    // reflects the saved profile.
                    var _parentViewModel = backToView.DataContext as ViewModelBase;
                    if (_parentViewModel != null)
                    {
                        _parentViewModel.RefreshDataContent();
                    }
                    ViewBase.ChangeSubView(backToView, true);
				}
			}
			else
			{
				// Shows the localized text for key IDS_ERR_001 with only an OK button.
				ViewModelFactory.ShowMessageBox(GenericTranslateManager.GetInstance().getValueByKey("IDS_ERR_001"), STUIMvvmCommon.Service.MessageBoxButton.OK, null);
			}
		}

		private void DoDefaultSelection(object o)
		{
            // The flag is set before delegating, and the same command parameter is passed on to
            // the item.
            IItemViewModel _item = o as IItemViewModel;
            if (_item != null)
            {
                IsDoDefaultSelection = true;
                _item.DoDefaultPreSelectionItem(o);
            }
        }

		/// <summary>
		/// Discards the selection without saving the profile, then navigates exactly as
		/// ValidateContentSelection does.
		/// </summary>
		private void CancelContentSelection(object o)
		{
            ViewBase.UnLockUI();
		    if (backToView == null)
		    {
                var _dataBackupMainView = new STUIViews.Backup.DataBackup.DataBackupMainView();
                _dataBackupMainView.VM = new DataBackupMainViewModel();
                ViewBase.ChangeSubView(_dataBackupMainView, true);
            }
            else
            {
                var _parentViewModel = backToView.DataContext as ViewModelBase;
                if (_parentViewModel != null)
                {
                    _parentViewModel.RefreshDataContent();
                }
                ViewBase.ChangeSubView(backToView, true);
            }
		}
	}
}
