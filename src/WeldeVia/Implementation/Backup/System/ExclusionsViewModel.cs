/*
 * Edits the system backup exclusions. The constructor loads the saved settings, or fresh ones when
 * none are saved, and the view binds to Exclusions and SizeList. Validate saves them, sends the
 * profile-changed message through the pipe and returns to the system backup main screen; Cancel
 * returns without saving.
 */
using System.Windows.Input;
using STUICore.Core;
using STUICore.Logging;
using STUICore.Pipe;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using STUIViews;
using STUIViews.Backup.SystemBackup;

namespace WeldeVia.Implementation.Backup.System
{
    public class ExclusionsViewModel : ViewModelBase
    {
        #region Ctor

        public ExclusionsViewModel()
        {
            ValidateExclusionsCommand = new DelegateCommand<object>(ValidateExclusions, OnCanValidateExclusions);
            CancelExclusionsCommand = new DelegateCommand<object>(CancelExclusions, OnCanCancelExclusions);

            Exclusions = ExclusionManagement.LoadExclusionInfo() ?? new ExclusionInfo();
            // A missing or non-positive size limit becomes the first offered value, 100 MB.
            if (Exclusions.Size <= 0)
            {
                Exclusions.Size = SizeList[0];
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Size limits offered, in MB
        /// </summary>
        public long[] SizeList
        {
            get { return sizeList; }
        }

        /// <summary>
        /// The exclusions being edited (pictures, audio, video, files larger than Size MB)
        /// </summary>
        public ExclusionInfo Exclusions { get; private set; }
        #endregion

        #region Commands

        public ICommand ValidateExclusionsCommand { get; private set; }
        public ICommand CancelExclusionsCommand { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Both commands are always enabled.
        /// </summary>
        private static bool OnCanValidateExclusions(object o)
        {
            return true;
        }

        private static bool OnCanCancelExclusions(object o)
        {
            return true;
        }

        private void ValidateExclusions(object o)
        {
            UILoger.Log("ExclusionsViewModel : Validate Exclusions");
            ExclusionManagement.SaveExclusionInfo(Exclusions);
            // Sent only after the save call returns.
            PipeClient.sendMsg(WCFComm.ToasterMessageEnum.MSG_ACTION_MODIF_PROFIL.ToString());
            GoToSystemBackupMain();
        }

        private void CancelExclusions(object o)
        {
            GoToSystemBackupMain();
        }

        /// <summary>
        /// Builds a fresh main view and view model each time and shows them as the sub view.
        /// </summary>
        private static void GoToSystemBackupMain()
        {
            var mainView = new SystemBackupMainView();
            mainView.VM = new SystemBackupMainViewModel();
            ViewBase.ChangeSubView(mainView, true);
        }

        #endregion

        #region Attributes
        /// <summary>
        /// Shared by every instance; the first value is the default limit used by the constructor.
        /// </summary>
        private static readonly long[] sizeList = { 100, 500, 1024, 2048, 4096 };
        #endregion
    }
}
