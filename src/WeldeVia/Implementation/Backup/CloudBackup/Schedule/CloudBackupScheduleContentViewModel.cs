/*
 * Backs the content-selection page of a scheduled cloud backup. Construction clones the stored
 * cloud profile, lists the system partitions to exclude from the file tree, writes profile and
 * exclusion paths into the shared WorkContext settings, and starts an account-space refresh on a
 * thread-pool thread. The validate command reads the selected files from the tree's view model and
 * requires either files or a category filter, then saves the profile and navigates away. The
 * cancel command navigates away without saving. Both commands remove three of the WorkContext keys
 * set at load, leaving ExcludeFilePath and BasePreselectFilePath in place.
 */
using System.Collections.Generic;
using eu_me_Class_Lib.IViewModel;
using STCommonData.Context;
using STOLIndexManagement;
using STUIComponents.DataBackup;
using STUICore.Backup.Cloud;
using STUICore.Core;
using STUICore.Logging;
using STUIMvvmCommon.Service;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using STUIViews.Backup.CloudBackup;
using STUIViews.Backup.CloudBackup.Schedule;
using TranslateFrmk;
using STUICore.Backup.DataBackup;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Input;


namespace WeldeVia.Implementation.Backup.CloudBackup.Schedule
{
	public class CloudBackupScheduleContentViewModel : ViewModelBase
    {
		private const int MAX_PATH = 260;

		#region members

		private CloudProfileInfo profileInfo;

        private List<string> additionalExclusions;

		/// <summary>
		/// Return target for both commands. When it is null, validate opens a new
		/// CloudBackupScheduleMainView and cancel opens a new CloudBackupMainView.
		/// </summary>
		private readonly ViewBase backToView;

		private bool isDoDefaultSelection;

		/// <summary>
		/// Static, so every instance shares one lock, even though the guard flag it protects
		/// belongs to each instance.
		/// </summary>
		private static readonly object SyncLock = new object();

		private ulong userStorageAvailabeSpace;

		/// <summary>
		/// Guard against overlapping account refreshes, also exposed through
		/// UpdatingAccountInformation for binding.
		/// </summary>
		private bool updatingAccountInformation;
		#endregion

		#region constructors

		/// <summary>
		/// Commands are created before LoadContentInfo, which locks the UI until cancel, or a
		/// validation that proceeds, unlocks it.
		/// </summary>
		public CloudBackupScheduleContentViewModel()
		{
			backToView = null;

			ValidateContentSelectionCommand = new DelegateCommand<object>(ValidateContentSelection, OnCanValidateContentSelection);
			CancelContentSelectionCommand = new DelegateCommand<object>(CancelContentSelection, OnCanCancelContentSelection);
			DoDefaultSelectionCommand = new DelegateCommand<object>(DoDefaultSelection);
            
			LoadContentInfo();
		}

		/// <summary>
		/// Chains to the parameterless constructor, so loading has already happened when backToView
		/// is set.
		/// </summary>
		public CloudBackupScheduleContentViewModel(ViewBase targetBackView)
			: this()
		{
			backToView = targetBackView;
		}
		#endregion

		#region properties

		/// <summary>
		/// UpdateToolTipInfo fills this only when CloudProfileManagement.InitContext succeeds;
		/// otherwise it stays null.
		/// </summary>
		public OnlineDataStorageInfo PrsterDataInfo { private set; get; }

		public bool UpdatingAccountInformation
		{
			set
			{
				updatingAccountInformation = value;
				OnPropertyChanged("UpdatingAccountInformation");
			}

			get { return updatingAccountInformation; }
		}

		/// <summary>
		/// Raises a notification only when the value changes.
		/// </summary>
		public ulong UserStorageAvailabeSpace
		{
			set
			{
                if (userStorageAvailabeSpace != value)
				{
					userStorageAvailabeSpace = value;
					OnPropertyChanged("UserStorageAvailabeSpace");
				}
			}

			get { return userStorageAvailabeSpace; }
		}

		public bool IsDoDefaultSelection
		{
			set
			{
                if (isDoDefaultSelection != value)
				{
					isDoDefaultSelection = value;
					OnPropertyChanged("IsDoDefaultSelection");
				}
			}

			get { return isDoDefaultSelection; }
		}

		#endregion

		#region commands

		public ICommand DoDefaultSelectionCommand { private set; get; }

		public CloudProfileInfo ProfileInfo
		{
			set
			{
				profileInfo = value;
				OnPropertyChanged("ProfileInfo");
			}

			get { return profileInfo; }
		}

	    public List<string> AdditionalExclusions
	    {
	        set
	        {
				additionalExclusions = value;
				OnPropertyChanged("AdditionalExclusions");
	        }

	        // Created lazily, so the getter never returns null, even before LoadContentInfo
	        // assigns a list.
	        get { return additionalExclusions ?? (additionalExclusions = new List<string>()); }
	    }

	    public ICommand ValidateContentSelectionCommand { private set; get; }

		public ICommand CancelContentSelectionCommand { private set; get; }

		#endregion


        #region private methods


		private void LoadContentInfo()
		{
			ViewBase.LockUI(true);

			// The account refresh runs in the background while the rest of loading continues on
			// this thread.
			ThreadPool.QueueUserWorkItem(UpdateToolTipInfo);

			var systemDrives = new List<string>()
									{
										SystemEnvironment.GetInstance().RecoveryPartition.GetLetterPath(),
										SystemEnvironment.GetInstance().RecoveryImagePartition.GetLetterPath()
									};

			// The ESP letter is initialised on demand, and the partition is excluded only if it is
			// available afterwards. Both recovery partitions are always listed.
			if(!SystemEnvironment.GetInstance().EspPartition.IsAvailable)
			{
				SystemEnvironment.GetInstance().EspPartition.InitLetter();
			}

			if(SystemEnvironment.GetInstance().EspPartition.IsAvailable)
			{
				systemDrives.Add(SystemEnvironment.GetInstance().EspPartition.Letter);
			}

			foreach (string systemDrive in systemDrives)
			{
				UILoger.Log("TreeView Drive Exclusion: " + systemDrive);
			}

			AdditionalExclusions = systemDrives;

			// The page edits this clone; changes are persisted only through UpdateProfileInfo and
			// SaveProfileInfo in ValidateContentSelection.
			ProfileInfo = CloudProfileManagement.LoadProfileInfo().Clone() as CloudProfileInfo;

			// Validate and cancel later remove ProfileFilePath, ProfileName and PreselectTag, but
			// not these two exclusion and preselection paths.
			WorkContext.Instance.ContextSettings["ExcludeFilePath"] = DataBackupHandler.GetExclusionsFilePath();
			WorkContext.Instance.ContextSettings["ProfileFilePath"] = CloudProfileManagement.GetProfilesFolderPath();
			WorkContext.Instance.ContextSettings["BasePreselectFilePath"] = DataBackupHandler.GetBasePreselectionFilePath();
			WorkContext.Instance.ContextSettings["ProfileName"] = "profile.xml";
			WorkContext.Instance.ContextSettings["PreselectTag"] = "Types2";
		}

		/// <summary>
		/// The lock only tests and sets the guard, so a second call arriving during a refresh
		/// returns at once instead of waiting. The slow account query runs outside the lock.
		/// </summary>
		private void UpdateToolTipInfo(object state)
		{
			lock (SyncLock)
			{
				if (!updatingAccountInformation)
				{
					updatingAccountInformation = true;
				}
				else
				{
					return;
				}
			}

			// Setting the property after the field has been claimed raises the notification for
			// bindings.
			UpdatingAccountInformation = true;

			// Without an initialised context, no account query is made and the storage figures
			// keep their previous values.
			if (CloudProfileManagement.InitContext())
			{
				var managerAccountManager = new OLAccountManager();
				managerAccountManager.RefreshCurrentAccountInfoExtended(false);
			    PrsterDataInfo = OnlineDataStorageInfo.CopyTo(managerAccountManager.CurrentAccount);
                UserStorageAvailabeSpace = PrsterDataInfo.UserStorageAvailabeSpace;
			}

			UpdatingAccountInformation = false;

			lock (SyncLock)
			{
				updatingAccountInformation = false;
			}
		}

		private bool CheckFilter()
		{
			// True when at least one content category is chosen, which lets a profile with no
			// explicit files still pass validation.
			return (profileInfo.IsPicture || profileInfo.IsAudio || profileInfo.IsVideo || profileInfo.IsDocument || profileInfo.IsEmail || profileInfo.IsFinancial);
		}

		private void CheckIfIsInLib(string file, ref long nbDoc, ref long nbPic, ref long nbMov, ref long nbMusic)
		{
			Dictionary<ItemViewModel, List<ItemViewModel>> list = eu_me_UserControlWPF.Core.NodeInformationHelper.GetInstance.LibraryMSList;
			foreach (var lib in list)
			{
				var dictList = lib.Value;

				ItemViewModel property;
				property = dictList.FirstOrDefault(x => file.Contains(x.FileInfo.FullName));
				if (property != null)
				{
					switch (lib.Key.Name)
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

		private void ValidateContentSelection(object o)
		{
			// With a null or non-IItemViewModel argument, the file list is left untouched and the
			// profile is saved as it is.
			IItemViewModel target = o as IItemViewModel;

			bool processNext = true;

			if (target != null)
			{
				List<FileSystemInfo> files = null;
				List<FileSystemInfo> foldersInclusionMissingFiles = null;

				target.GetSelectedItems(ref files, ref foldersInclusionMissingFiles);

				// Example: no selected files and every category off stops here with IDS_ERR_001,
				// and the UI stays locked. No files but IsPicture on proceeds with IsMultiplefiles
				// false and no attribute update.
				if (files.Count == 0 && !CheckFilter())
				{
					processNext = false;
				}
				else
				{
					profileInfo.ListFiles = files;

					// A failure while updating file attributes is only logged and does not block
					// saving the profile.
					try
					{
						profileInfo.IsMultiplefiles = files.Count > 0;

						if (files.Count > 0)
							CloudProfileManagement.LaunchUpdateFileAttribute(files);
					}
					catch (Exception e)
					{
						UILoger.Log(e.Message + " - " + e.StackTrace);
					}
				}
			}

			// The profile is updated, saved and the backup information refreshed, in that order,
			// before any navigation.
			if (processNext)
			{
				ViewBase.UnLockUI();

				CloudProfileManagement.UpdateProfileInfo(ProfileInfo);
				CloudProfileManagement.SaveProfileInfo(ProfileInfo);
				CloudProfileManagement.UpdatePulseBackupInformation();

				WorkContext.Instance.ContextSettings.Remove("ProfileFilePath");
				WorkContext.Instance.ContextSettings.Remove("ProfileName");
				WorkContext.Instance.ContextSettings.Remove("PreselectTag");

				if (backToView == null)
				{
					CloudBackupScheduleMainView view = new CloudBackupScheduleMainView();
					view.VM = new CloudBackupScheduleMainViewModel();
					ViewBase.ChangeSubView(view, true);
				}
				else
				{
					ViewModelBase vm = backToView.DataContext as ViewModelBase;
					if (vm != null)
					{
						vm.RefreshDataContent();
					}

					ViewBase.ChangeSubView(backToView, true);
				}
			}
			else
			{
				ViewModelFactory.ShowMessageBox(GenericTranslateManager.GetInstance().getValueByKey("IDS_ERR_001"), MessageBoxButton.OK, null);
			}
		}

		private static bool OnCanValidateContentSelection(object o)
		{
			return true;
		}

		/// <summary>
		/// Leaves without saving, which discards the edited clone. Unlock, key removal and
		/// navigation match the validate path except for the default target view.
		/// </summary>
		private void CancelContentSelection(object o)
		{
			ViewBase.UnLockUI();

			WorkContext.Instance.ContextSettings.Remove("ProfileFilePath");
			WorkContext.Instance.ContextSettings.Remove("ProfileName");
			WorkContext.Instance.ContextSettings.Remove("PreselectTag");

			if (backToView == null)
			{
				CloudBackupMainView view = new CloudBackupMainView();
				view.VM = new CloudBackupMainViewModel();
				ViewBase.ChangeSubView(view, true);
			}
			else
			{
				ViewModelBase vm = backToView.DataContext as ViewModelBase;
				if (vm != null)
				{
					vm.RefreshDataContent();
				}

				ViewBase.ChangeSubView(backToView, true);
			}
		}

		private static bool OnCanCancelContentSelection(object o)
		{
			return true;
		}


		/// <summary>
		/// Sets IsDoDefaultSelection before asking the tree view model to apply its default
		/// pre-selection, passing the same argument on.
		/// </summary>
		private void DoDefaultSelection(object o)
		{
			IItemViewModel target = o as IItemViewModel;

			if (target != null)
			{
				IsDoDefaultSelection = true;
				target.DoDefaultPreSelectionItem(o);
			}
		}

		#endregion
	}
}
