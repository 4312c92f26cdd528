namespace WeldeVia.Implementation.EULA
{
    using System.Windows;
    using System.Windows.Input;
    using STUICore.Core;
    using STUICore.Eula;
    using STUIMvvmCommon.UI;
    using STUIMvvmCommon.ViewModel;
    using TranslateFrmk;

    /// <summary>
    /// Class which manages Offline EULA.
    /// </summary>
    public class EULAViewModel : ViewModelBase, IMainWindowViewModel
    {
        /// <summary>
        /// Allow automatic update.
        /// </summary>
        private bool isAllowAutomaticUpdate;

        /// <summary>
        /// Allow send data.
        /// </summary>
        private bool isAllowSendData;

        /// <summary>
        /// Initializes a new instance of the <see cref="EULAViewModel" /> class.
        /// </summary>
        public EULAViewModel()
        {
            // Init runs in the constructor so the save command exists and the send-data choice is
            // preloaded before the view binds to them.
            this.Init();
        }

        /// <summary>
        /// Save EULA values command.
        /// </summary>
        public ICommand SaveEulaValuesCommand { get; set; }

        /// <summary>
        /// Title 
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// E1Title
        /// </summary>
        public string E1Title { get; set; }

        /// <summary>
        /// E2Title
        /// </summary>
        public string E2Title { get; set; }

        /// <summary>
        ///EulaIntro title
        /// </summary>
        public string EulaIntro { get; set; }

        /// <summary>
        /// E1Prompt
        /// </summary>
        public string E1Prompt { get; set; }

        /// <summary>
        /// E2Prompt 
        /// </summary>
        public string E2Prompt { get; set; }

        /// <summary>
        /// E1Text
        /// </summary>
        public string E1Text { get; set; }

        /// <summary>
        /// E2Text
        /// </summary>
        public string E2Text { get; set; }

        /// <summary>
        /// Finish message
        /// </summary>
        public string Finish { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether IsAllowAutomaticUpdate.
        /// </summary>
        public bool IsAllowAutomaticUpdate
        {
            get
            {
                return this.isAllowAutomaticUpdate;
            }

            set
            {
                this.isAllowAutomaticUpdate = value;
                // Notification is raised on every assignment, even when the value is unchanged.
                this.OnPropertyChanged("IsAllowAutomaticUpdate");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsAllowSendData.
        /// </summary>
        public bool IsAllowSendData
        {
            get
            {
                return this.isAllowSendData;
            }

            set
            {
                this.isAllowSendData = value;
                this.OnPropertyChanged("IsAllowSendData");
            }
        }

        /// <summary>
        /// Determines whether WindowClosure is allowed
        /// </summary>
        /// <returns>Window closure flag</returns>
        public override bool IsWindowClosureAllowed()
        {
            // Closure is decided only by the base class flag; this view model never changes it.
            return base.AllowWindowClosure;
        }

        /// <summary>
        /// Init all properties and context.
        /// </summary>
        private void Init()
        {
            // Init
            this.SaveEulaValuesCommand = new DelegateCommand<object>(this.SaveEulaValues);
            // Both flags start false, so consent stays off when no stored value is found.
            this.IsAllowAutomaticUpdate = false;

            var eulaManager = EULAManager.Instance;

            this.IsAllowSendData = false;

            // A stored DSL usage value takes precedence; the EULA manager's value is read only
            // when no DSL value exists.
            if (STUICore.Core.Helper.DslUsageExist())
            {
                this.IsAllowSendData = STUICore.Core.Helper.GetDslUsage();
            }
            else
            {
                // If neither store holds a value, IsAllowSendData keeps its false default.
                if (eulaManager.EulaUsageDataExist())
                {
                    this.IsAllowSendData = eulaManager.GetEulaUsageData();
                }
            }
        }

        /// <summary>
        /// Save EULA values command.
        /// </summary>
        /// <param name="o">O object.</param>
        private void SaveEulaValues(object o)
        {
            // The popup is dismissed first, then the choice is persisted to both stores, and
            // closing is requested only after both writes.
            STUIViews.MainWindow.GetInstance().EndPopup();
            // bool.ToString writes "True" or "False" under DbrUsage, mirroring the value handed to
            // EULAManager on the next line.
            RegistryHelper.WriteInRegistryDataSafe("DbrUsage", this.IsAllowSendData.ToString());
            EULAManager.Instance.SetEulaUsageData(this.IsAllowSendData);
            this.OnRequestClose(this);
        }

        /// <summary>
        /// Close window.
        /// </summary>
        /// <param name="o">O object.</param>
        private void CloseWindow(object o)
        {
            this.OnRequestClose(o);
        }

        /// <summary>
        /// Current Main Window Width
        /// </summary>
        public double CurrentMainWindowWidth { get; set; }

        /// <summary>
        /// Current Main Window Height
        /// </summary>
        public double CurrentMainWindowHeight { get; set; }

        /// <summary>
        /// Gets or sets the current min width of main window.
        /// </summary>
        public double CurrentMainWindowMinWidth { get; set; }

        /// <summary>
        /// Gets or sets the current min height of main window.
        /// </summary>
        public double CurrentMainWindowMinHeight { get; set; }

        /// <summary>
        /// Indicates whether the screen is larger than the standard one
        /// </summary>
        public bool IsDscSize { get; set; }

        /// <summary>
        /// These defaults have private setters and are never assigned here, so they stay 0 unless
        /// set elsewhere through the interface.
        /// </summary>
        public double DefaultMainWindowHeight { get; private set; }
        public double DefaultMainWindowWidth { get; private set; }
        public double DefaultMainWindowMinWidth { get; private set; }
        public double DefaultMainWindowMinHeight { get; private set; }
        public bool IsLandscapeOrientation { get; set; }
        public Window MainWindow { get; set; }

        /// <summary>
        /// Disable settings when there is a popup at the top.
        /// </summary>
        public void DisableSettings()
        {
        }

        /// <summary>
        /// Enable settings when there is no more popup at the top.
        /// </summary>
        public void EnableSettings()
        {
        }
    }
}
