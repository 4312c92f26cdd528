/*
 * Lets the user edit a 7×24 grid of hourly flags for cloud backup, stored in the Hours array of
 * the shared SettingsDataViewModel singleton. The constructor sets up the Validate and Cancel
 * commands, then copies Hours into BlockOutFlags and moves the first 24-hour block to the end.
 * Validate reverses that move, saves the settings and goes back to the cloud backup main view.
 * Cancel goes back without writing anything.
 */
namespace WeldeVia.Implementation.Backup.CloudBackup
{
    using global::System.Windows.Input;

    using STCommonData.GenericPatterns;
    using STUIMvvmCommon.ViewModel;
    using STUIViews.Backup.CloudBackup;

    public class BlockOutViewModel : ViewModelBase
    {
        #region attributs

        /// <summary>
        /// Flat array of 168 entries, 24 per block, in the order the view uses after the rotation
        /// done by InitFlags.
        /// </summary>
        private bool[] blockOutFlags;

        #endregion attributs

        #region Constructors

        public BlockOutViewModel()
        {
            // Both commands can always run, because their can-execute predicates return true.
            this.ValidateCommand = new DelegateCommand<object>(this.Validate, OnCanValidate);

            this.CancelCommand = new DelegateCommand<object>(this.Cancel, OnCanCancel);
            this.InitFlags();
        }
        #endregion Constructors

        public bool[] BlockOutFlags
        {
            get { return this.blockOutFlags; }
            // A notification is raised only when the whole array is replaced, not when single
            // entries change.
            set
            {
                this.blockOutFlags = value;
                this.OnPropertyChanged("BlockOutFlags");
            }
        }

        #region Public Properties

        /// <summary>
        /// Gets or sets CancelCommand.
        /// </summary>
        public ICommand CancelCommand { get; set; }

        /// <summary>
        /// Gets or sets ValidateCommand.
        /// </summary>
        public ICommand ValidateCommand { get; set; }

        /// <summary>
        /// Get the current setting view model instance
        /// </summary>
        private SettingsDataViewModel SettingsViewmodel
        {
            get
            {
                return Singleton<SettingsDataViewModel>.Instance;
            }
        }

        #endregion

        #region Command methods

        /// <summary>
        /// The on can cancel.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private static bool OnCanCancel(object o)
        {
            return true;
        }

        /// <summary>
        /// The on can validate.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private static bool OnCanValidate(object o)
        {
            return true;
        }

        /// <summary>
        /// The cancel.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        private void Cancel(object o)
        {
            var cloudBackupMainView = new CloudBackupMainView();
            cloudBackupMainView.VM = new CloudBackupMainViewModel();
            CloudBackupMainView.ChangeSubView(cloudBackupMainView);
        }

        private void InitFlags()
        {
            this.BlockOutFlags = new bool[7 * 24];
            // A shorter Hours array is replaced with an all-false one in the shared singleton, so
            // these loops and Validate can index up to 167; the replacement is only saved if
            // Validate runs.
            if (this.SettingsViewmodel.Hours.Length < 7 * 24)
            {
                this.SettingsViewmodel.Hours = new bool[7 * 24];
            }
            for (int i = 0; i < 24; i++)
            {
                // Hours[0..23] moves to the last block, so Hours[5] lands at BlockOutFlags[149].
                this.BlockOutFlags[6 * 24 + i] = this.SettingsViewmodel.Hours[i];
            }
            for (int i = 24; i < 7 * 24; i++)
            {
                // The remaining hours shift down one block, so Hours[30] lands at
                // BlockOutFlags[6].
                this.BlockOutFlags[i - 24] = this.SettingsViewmodel.Hours[i];
            }
        }

        /// <summary>
        /// The validate.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        private void Validate(object o)
        {
            for (int i = 0; i < 6 * 24; i++)
            {
                // Reverses InitFlags: BlockOutFlags[6] goes back to Hours[30].
                this.SettingsViewmodel.Hours[i + 24] = this.BlockOutFlags[i];
            }
            for (int i = 6 * 24; i < 7 * 24; i++)
            {
                // BlockOutFlags[149] goes back to Hours[5].
                this.SettingsViewmodel.Hours[i - 6 * 24] = this.BlockOutFlags[i];
            }
            // Settings are saved before the view changes; Cancel skips both the write-back and the
            // save.
            this.SettingsViewmodel.SaveSettings();
            var cloudBackupMainView = new CloudBackupMainView();
            cloudBackupMainView.VM = new CloudBackupMainViewModel();
            CloudBackupMainView.ChangeSubView(cloudBackupMainView);
        }
        #endregion
    }
}
