/*
 * Collects restore options for a FileRestorationProfile: a target (original location or a custom
 * folder) and one of four restoration types. The constructor marks whether any version to restore
 * has type OLFileVersion, OLHybridFileVersion or OLFile, and turns on EnableInitialRestore when
 * such a version belongs to a machine other than this one. Validation writes the chosen type and
 * path into the profile, then either opens the cloud credential screen, for those versions when no
 * remembered login is stored in the registry, or starts RestoreIndexedDataProcessViewModel
 * directly.
 */
using System;
using System.Linq;
using System.Windows.Input;
using STCommonData.BackupManagement;
using STCommonData.Context;
using STOLIndexManagement;
using STUIComponents.SelectiveRecovery;
using STUICore;
using STUICore.Core;
using STUICore.Restore.Common;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using WeldeVia.Implementation.Backup.CloudBackup.UserAccount;
using STUIViews;
using STUIViews.Backup.CloudBackup.UserAccount;
using STUIViews.Restore.DataRestore;
using System.Collections.Generic;
using System.IO;
using TranslateFrmk;

namespace WeldeVia.Implementation.Restore.Data
{
	public class DataRestoreSettingsViewModel : ViewModelBase
	{
		private readonly bool hasOlFile;

		private readonly FileRestorationProfile profile;

		private string restoreTargetPath;

		private bool isNextAllowed;

		private RestoreTargetPathEnum restoreTargetType;

		private string restoreCorrectPath;

		private bool enableInitialRestore;

		public string RestoreTargetPath
		{
			get => restoreTargetPath;
			set
			{
				// restoreCorrectPath keeps the raw value used for directory checks and the
				// profile; restoreTargetPath holds only the translated display form. The
				// constructor passes a translated label here, so until a folder is picked the raw
				// value is that label text.
				restoreCorrectPath = value;
				restoreTargetPath = STUICore.Core.Helper.GetTranslatedPath(value);
				OnPropertyChanged("RestoreTargetPath");
			}
		}

		public bool IsNextAllowed
		{
			get => isNextAllowed;
			set
			{
				isNextAllowed = value;
				OnPropertyChanged("IsNextAllowed");
			}
		}

		public RestoreTargetPathEnum RestoreTargetType
		{
			get => restoreTargetType;
			set
			{
				restoreTargetType = value;
				// Choosing the original location forces the ByDate option and clears the other
				// three, leaving exactly one selected.
				if (restoreTargetType == RestoreTargetPathEnum.Origin)
				{
					IsNextAllowed = true;
					foreach (RestoreTypeObj item in RestoreTypeListEx)
					{
						if (item.RestoreTypeEnum == RestorationTypeEnum.ByDate)
						{
							item.IsSelected = true;
						}
						else
						{
							item.IsSelected = false;
						}
					}
				}
				else if (restoreTargetType == RestoreTargetPathEnum.Custom)
				{
					// A custom target is accepted only if the raw path exists as a directory; with
					// the initial label text this is normally false. Other enum values leave
					// IsNextAllowed unchanged.
					if (!string.IsNullOrEmpty(restoreCorrectPath) && Directory.Exists(restoreCorrectPath))
					{
						IsNextAllowed = true;
					}
					else
					{
						IsNextAllowed = false;
					}
				}
				OnPropertyChanged("RestoreTargetType");
			}
		}

		public bool EnableInitialRestore
		{
			get => enableInitialRestore;
			set
			{
				enableInitialRestore = value;
				OnPropertyChanged("EnableInitialRestore");
			}
		}

		public List<RestoreTypeObj> RestoreTypeListEx { get; private set; }

		public ICommand ValidateContentSelectionCommand { get; set; }

		public ICommand CancelContentSelectionCommand { get; set; }

		public ICommand OpenBackCommand { get; set; }

		public ICommand TargetSelectCommand { get; set; }

		public DataRestoreSettingsViewModel(FileRestorationProfile newProfile)
		{
			ValidateContentSelectionCommand = new DelegateCommand<object>(ValidateContentSelection, OnCanValidateContentSelection);
			CancelContentSelectionCommand = new DelegateCommand<object>(CancelContentSelection, OnCanCancelContentSelection);
			OpenBackCommand = new DelegateCommand<object>(OpenBack, OnCanOpenBack);
			TargetSelectCommand = new DelegateCommand<object>(TargetSelect, OnCanTargetSelect);
			profile = newProfile;
			// Matches exact runtime types with GetType, so subclasses of these three types are not
			// counted.
			hasOlFile = newProfile.VersionsToRestore.Any((IFileVersion x) => x.GetType() == typeof(OLFileVersion) || x.GetType() == typeof(OLHybridFileVersion) || x.GetType() == typeof(OLFile));
			if (hasOlFile)
			{
				string curName = Environment.MachineName.ToLower();
				// Names are lowercased and compared ordinally, so "PC1" and "pc1" count as the
				// same machine; versions with a null Machine never enable it.
				EnableInitialRestore = newProfile.VersionsToRestore.Any((IFileVersion x) => (x.GetType() == typeof(OLFileVersion) || x.GetType() == typeof(OLHybridFileVersion) || x.GetType() == typeof(OLFile)) && x.File.Machine != null && string.Compare(x.File.Machine.Name.ToLower(), curName, StringComparison.Ordinal) != 0);
			}
			// The four options are added in a fixed order, with ByDate starting selected so that
			// exactly one is selected at the start.
			RestoreTypeListEx = new List<RestoreTypeObj>();
			RestoreTypeListEx.Add(new RestoreTypeObj
			{
				IsSelected = true,
				RestoreTypeEnum = RestorationTypeEnum.ByDate,
				Title = GenericTranslateManager.GetInstance().getValueByKey("IDS_FR_005"),
				Description = GenericTranslateManager.GetInstance().getValueByKey("IDS_REST_039")
			});
			RestoreTypeListEx.Add(new RestoreTypeObj
			{
				IsSelected = false,
				RestoreTypeEnum = RestorationTypeEnum.AllWithConflict,
				Title = GenericTranslateManager.GetInstance().getValueByKey("IDS_FR_003"),
				Description = GenericTranslateManager.GetInstance().getValueByKey("IDS_REST_040")
			});
			RestoreTypeListEx.Add(new RestoreTypeObj
			{
				IsSelected = false,
				RestoreTypeEnum = RestorationTypeEnum.SelectedVersion,
				Title = GenericTranslateManager.GetInstance().getValueByKey("IDS_FR_004"),
				Description = GenericTranslateManager.GetInstance().getValueByKey("IDS_REST_041")
			});
			RestoreTypeListEx.Add(new RestoreTypeObj
			{
				IsSelected = false,
				RestoreTypeEnum = RestorationTypeEnum.Default,
				Title = GenericTranslateManager.GetInstance().getValueByKey("IDS_FR_002"),
				Description = GenericTranslateManager.GetInstance().getValueByKey("IDS_REST_042")
			});
			RestoreTargetPath = GenericTranslateManager.GetInstance().getValueByKey("IDS_FR_007");
		}

		private static void OpenBack(object o)
		{
			Home home = new Home();
			home.VM = new HomeViewModel();
			ViewBase.ChangeMainView(home, showBackButton: true);
		}

		private static void CancelContentSelection(object o)
		{
			Home home = new Home();
			home.VM = new HomeViewModel();
			ViewBase.ChangeMainView(home, showBackButton: true);
		}

		private static bool OnCanTargetSelect(object o)
		{
			return true;
		}

		private static bool OnCanOpenBack(object o)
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

		private void ValidateContentSelection(object o)
		{
			bool flag = true;
			if (RestoreTargetType == RestoreTargetPathEnum.Custom)
			{
				// Returns with no message and leaves the profile untouched when the custom folder
				// is missing.
				if (!Directory.Exists(restoreCorrectPath))
				{
					return;
				}
			}
			else if (RestoreTargetType == RestoreTargetPathEnum.Origin)
			{
				// The Origin target is passed to the profile as this marker string in place of a
				// folder path.
				restoreCorrectPath = "ORIGINAL_LOCATION";
			}
			// SingleOrDefault yields null when no option is selected and throws if more than one
			// is.
			RestoreTypeObj restoreTypeObj = RestoreTypeListEx.Where((RestoreTypeObj x) => x.IsSelected).SingleOrDefault();
			if (restoreTypeObj != null)
			{
				profile.RestorationType = restoreTypeObj.RestoreTypeEnum;
			}
			else
			{
				flag = false;
			}
			// The target path is written even when no restoration type was found.
			profile.TargetPath = restoreCorrectPath;
			if (flag)
			{
				bool result = false;
				string value = RegistryHelper.ReadInRegistryDataSafe("OnlineUserRemember");
				// A missing or unparsable registry value leaves result false, so the credential
				// screen is shown unless the stored value parses to true.
				bool.TryParse(value, out result);
				if (hasOlFile && !result)
				{
					DataRestoreSettingsCloudCredential view = new DataRestoreSettingsCloudCredential();
					// The credential container becomes the main view first, then the account view
					// is placed inside it as a sub-view; the account view model receives this
					// instance and the profile.
					ViewBase.ChangeMainView(view, showBackButton: true);
					CloudBackupUserAccountView cloudBackupUserAccountView = new CloudBackupUserAccountView();
					cloudBackupUserAccountView.VM = new CloudBackupUserAccountViewModel(cloudBackupUserAccountView, this, profile);
					ViewBase.ChangeSubView(cloudBackupUserAccountView, showBackButton: false);
				}
				else
				{
					ProcessView processView = new ProcessView();
					processView.VM = new RestoreIndexedDataProcessViewModel(profile);
					ViewBase.ChangeMainView(processView, showBackButton: true);
				}
			}
			else
			{
				WorkContext.Instance.LogMgr.WriteLog("Error Restore type is not set", LogLevel.Error);
			}
		}

		private void TargetSelect(object o)
		{
			// Device detection events are paused while the modal folder dialog is open and
			// switched back on after it closes.
			DeviceDetectionHelper.GetInstance().DisableEvent();
			using (syrevanFolderBrowserDialog syrevanFolderBrowserDialog = new syrevanFolderBrowserDialog(global::System.Windows.Application.Current.MainWindow, GenericTranslateManager.Instance.getValueByKey("IDS_BACK_066")))
			{
				bool? flag = syrevanFolderBrowserDialog.ShowDialog(ValidatePath: true, ValidateWriteable: true, filterOnlineVolumes: false);
				// Only a true result counts; a false or null result keeps the previous path.
				if (flag.HasValue && flag.Value)
				{
					RestoreTargetPath = syrevanFolderBrowserDialog.SelectedPath;
					// A picked folder enables Next whatever target type is currently selected.
					IsNextAllowed = true;
				}
			}
			DeviceDetectionHelper.GetInstance().EnableEvent();
		}
	}
}
