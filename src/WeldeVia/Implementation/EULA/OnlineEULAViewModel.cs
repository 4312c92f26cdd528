namespace WeldeVia.Implementation.EULA
{
    using System;
    using System.Windows.Input;
    using STUIMvvmCommon.UI;
    using STUIMvvmCommon.ViewModel;
    using TranslateFrmk;
    using System.Windows;

    /// <summary>
    /// Class which manages Online EULA.
    /// </summary>
    public class OnlineEULAViewModel : ViewModelBase, IMainWindowViewModel
    {
        // Handler
        /// <summary>
        /// Check changed.
        /// </summary>
        /// <param name="checkChange">Check change flag.</param>
        public delegate void EULACheckChanged(bool checkChange);

        /// <summary>
        ///  Check changed handler object.
        /// </summary>
        public EULACheckChanged CheckChanged;

        /// <summary>
        /// Is checked flag.
        /// </summary>
        private bool isChecked;

        /// <summary>
        /// Title.
        /// </summary>
        private string title;

        /// <summary>
        /// Source Uri.
        /// </summary>
        private Uri frameSource;

        /// <summary>
        /// Frame content.
        /// </summary>
        private object frameContent;

        /// <summary>
        /// Initializes a new instance of the <see cref="OnlineEULAViewModel" /> class.
        /// </summary>
        public OnlineEULAViewModel()
        {
            // Only CloseEULACommand is created here; CloseCommand is never assigned in this class
            // and stays null unless the owner sets it.
            this.CloseEULACommand = new DelegateCommand<object>(this.CloseEula);

            // Change labels
            this.ChangeLabel();
        }

        /// <summary>
        /// Gets or sets title.
        /// </summary>
        public string Title
        {
            get
            {
                return this.title;
            }

            set
            {
                this.title = value;
                // Setters raise notification on every assignment, even when the value is
                // unchanged.
                this.OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// Gets or sets frame source Uri.
        /// </summary>
        public Uri FrameSource
        {
            get
            {
                return this.frameSource;
            }

            set
            {
                this.frameSource = value;
                this.OnPropertyChanged("FrameSource");
            }
        }

        /// <summary>
        /// Gets or sets close command.
        /// </summary>
        public ICommand CloseEULACommand { get; set; }

        /// <summary>
        /// Gets or sets close eula command.
        /// </summary>
        public ICommand CloseCommand { get; set; }

        /// <summary>
        /// Gets or sets frame content.
        /// </summary>
        public object FrameContent
        {
            get
            {
                return this.frameContent;
            }

            set
            {
                this.frameContent = value;
                this.OnPropertyChanged("FrameContent");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is EULA checked.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return this.isChecked;
            }

            set
            {
                this.isChecked = value;
                this.OnPropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// Close EULA procedure.
        /// </summary>
        /// <param name="obj">Object.</param>
        private void CloseEula(object obj)
        {
            // This view model never closes itself; without a CheckChanged subscriber the close
            // command does nothing.
            if (this.CheckChanged != null)
            {
                // The current checkbox state is passed, not whether it changed; the subscriber
                // decides how to proceed from it.
                this.CheckChanged(this.IsChecked);
            }
        }

        /// <summary>
        /// Change literal labels.
        /// </summary>
        private void ChangeLabel()
        {
            // The title is resolved once at construction from key IDS_DS_000, so a later language
            // change is shown only if ChangeLabel runs again.
            this.Title = GenericTranslateManager.Instance.getValueByKey("IDS_DS_000");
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
        /// Current Main Window Minimum Width - content size maximum
        /// </summary>
        public double CurrentMainWindowMinWidth { get; set; }

        /// <summary>
        /// Current Main Window Minimum Height - content size maximum
        /// </summary>
        public double CurrentMainWindowMinHeight { get; set; }

        /// <summary>
        /// Indicates whether the screen is larger than the standard one
        /// </summary>
        public bool IsDscSize { get; set; }

        /// <summary>
        /// These defaults have private setters and are never assigned here, so they stay 0.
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
