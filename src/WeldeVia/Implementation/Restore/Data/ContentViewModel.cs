/*
 * Drives the restore step where the user confirms which content to restore from a shared
 * RestoreProfile. The constructor builds both commands, takes the profile from
 * ApplicationEnvironment and publishes the exclusions file path, profiles folder and profile file
 * path into WorkContext.ContextSettings for other code to read. Validation writes the profile back
 * to ApplicationEnvironment, then either shows a message or switches the main view to a
 * ProcessView driven by RestoreProcessViewModel. Cancelling returns to a previous screen chosen by
 * VMFrom.
 */
using System.Windows.Input;
using STUIComponents.DataBackup;
using STUICore;
using STUICore.Backup.DataBackup;
using STUICore.Logging;
using STUICore.Restore.Common;
using STUIMvvmCommon.Service;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using STUIViews.Restore;
using STUIViews.Restore.DataRestore;
using STCommonData.Context;
using TranslateFrmk;

namespace WeldeVia.Implementation.Restore.Data
{
	public class ContentViewModel : ViewModelBase
	{
		public enum WindowFrom
		{
			DataMainView = 0
		}

		private RestoreProfile profileInfo;

		private WindowFrom vmWindow;

		private string backLabel;

		public RestoreProfile ProfileInfo
		{
			get => profileInfo;
			set
			{
				profileInfo = value;
				OnPropertyChanged("ProfileInfo");
			}
		}

		public WindowFrom VMFrom
		{
			get => vmWindow;
			set
			{
				vmWindow = value;
				// BackLabel changes only through this setter, so it stays null until VMFrom is
				// assigned, even though the field already holds DataMainView by default.
				BackLabel = GenericTranslateManager.GetInstance().getValueByKey((value == WindowFrom.DataMainView) ? "IDS_DS_005" : "IDS_DS_004");
			}
		}

		public string BackLabel
		{
			get => backLabel;
			set
			{
				// Skipping equal values avoids raising a change notification when VMFrom is set
				// twice with the same origin.
				if (value != backLabel)
				{
					backLabel = value;
					OnPropertyChanged("BackLabel");
				}
			}
		}

		public ICommand ValidateContentSelectionCommand { get; private set; }

		public ICommand CancelContentSelectionCommand { get; private set; }

		public ContentViewModel()
		{
			ValidateContentSelectionCommand = new DelegateCommand<object>(ValidateContentSelection, OnCanValidateContentSelection);
			CancelContentSelectionCommand = new DelegateCommand<object>(CancelContentSelection, OnCanCancelContentSelection);
			ProfileInfo = ApplicationEnvironment.GetInstance().RestoreProfile;
			LoadContentInfo();
		}

		private static void RedirectToDataRestoreMainView()
		{
			DataRestoreMain dataRestoreMain = new DataRestoreMain();
			dataRestoreMain.VM = new DataRestoreMainViewModel();
			ViewBase.ChangeSubView(dataRestoreMain, showBackButton: true);
		}

		private static void RedirectToRestoreMainView()
		{
			RestoreMain restoreMain = new RestoreMain();
			ViewBase.ChangeMainView(restoreMain, showBackButton: false);
			restoreMain.VM = new RestoreMainViewModel();
		}

		private static bool OnCanValidateContentSelection(object o)
		{
			return true;
		}

		private static bool OnCanCancelContentSelection(object o)
		{
			return true;
		}

		private void LoadContentInfo()
		{
			WorkContext.Instance.ContextSettings["ExcludeFilePath"] = DataBackupHandler.GetExclusionsFilePath();
			WorkContext.Instance.ContextSettings["ProfileFilePath"] = ProfileManagement.GetProfilesFolderPath();
			if (ProfileInfo != null)
			{
				// The entry is written in both branches, so a profile name stored earlier in the
				// shared settings is always replaced.
				WorkContext.Instance.ContextSettings["ProfileName"] = ProfileInfo.ProfileFilePath;
			}
			else
			{
				WorkContext.Instance.ContextSettings["ProfileName"] = string.Empty;
			}
		}

		private bool CheckFilter()
		{
			// Equivalent to an OR of all six category flags: IsFinancial decides only when the
			// other five are false.
			if (!ProfileInfo.IsPicture && !ProfileInfo.IsAudio && !ProfileInfo.IsVideo && !ProfileInfo.IsDocument && !ProfileInfo.IsEmail)
			{
				return ProfileInfo.IsFinancial;
			}
			return true;
		}

		private void ValidateContentSelection(object o)
		{
			// The environment copy is updated before the check, so it holds this profile even when
			// validation stops at the message box.
			ApplicationEnvironment.GetInstance().RestoreProfile = ProfileInfo;
			// Stops only when the profile lists no files and has no category flag set; either one
			// alone is enough to continue.
			if (ProfileInfo.ListFiles.Count == 0 && !CheckFilter())
			{
				ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_REST_021"), MessageBoxButton.OK, null);
				return;
			}
			ProcessView processView = new ProcessView();
			ViewBase.ChangeMainView(processView, showBackButton: true);
			UILoger.Log("About to create: RestoreProcessViewModel");
			processView.VM = new RestoreProcessViewModel();
		}

		private void CancelContentSelection(object o)
		{
			if (VMFrom == WindowFrom.DataMainView)
			{
				RedirectToDataRestoreMainView();
			}
			else
			{
				RedirectToRestoreMainView();
			}
		}
	}
}
