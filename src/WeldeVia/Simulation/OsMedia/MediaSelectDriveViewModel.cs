/*
 * Simulates choosing a drive for OS media. Construction starts a background worker that sleeps for
 * five seconds and then asks a yes/no simulator question in a message box. The answer sets
 * IsSelectionDriveEnable, which the validate command's can-execute reads: Yes blocks moving on to
 * the burn view, while No clears the insertion prompt and allows it. Validate opens the burn view
 * with a MediaCreationViewModel, and Cancel returns to device selection.
 */
namespace WeldeVia.Simulation.OsMedia
{
    using System.ComponentModel;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;

    using STUIMvvmCommon.View;
    using STUIMvvmCommon.ViewModel;

    using STUIViews.Common;

    public class MediaSelectDriveViewModel : ViewModelBase
    {
        #region Constructors

        public MediaSelectDriveViewModel()
        {
            this.ValidateSelectDriveCommand = new DelegateCommand<object>(ValidateSelectDrive, OnCanValidateSelectDrive);
            this.CancelSelectDriveCommand = new DelegateCommand<object>(CancelSelectDrive, OnCanCancelSelectDrive);

            this.Description = "Os Media description and Media exclusion";
            this.InsertionMessage = "Insert a blank disc in the selected drive";
            // Selection is enabled during the wait, so the validate command can run before the
            // question has been answered.
            this.IsSelectionDriveEnable = true;

            // The worker is not stored anywhere. The sleep runs on a thread-pool thread, and
            // RunWorkerCompleted is raised on the context that started the worker, which is the UI
            // thread when this view model is created there.
            BackgroundWorker bgw = new BackgroundWorker();
            bgw.DoWork += new DoWorkEventHandler(BgwWaitmediaDoWork);
            bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.BgwWaitmediaRunWorkerCompleted);

            bgw.RunWorkerAsync();
        }

        #endregion

        // statics functions
        #region static methods

        private static void BgwWaitmediaDoWork(object sender, DoWorkEventArgs e)
        {
            // Holds the worker for five seconds before RunWorkerCompleted fires and the question
            // appears.
            Thread.Sleep(5000);
        }
        #endregion

        private static void ValidateSelectDrive(object o)
        {
            var view = new ArchiverProcessView();
            view.VM = new MediaCreationViewModel();

            ViewBase.ChangeSubView(view, true);
        }

        /// <summary>
        /// Going back creates a new MediaDeviceSelectionViewModel. Validating from there again
        /// builds a new MediaSelectDriveViewModel and starts another five-second wait.
        /// </summary>
        private static void CancelSelectDrive(object o)
        {
            var view = new MediaDeviceSelection();
            view.VM = new MediaDeviceSelectionViewModel();

            ViewBase.ChangeSubView(view, true);
        }

        private static bool OnCanCancelSelectDrive(object o)
        {
            return true;
        }

        #region Propieties

        public string Description
        {
            get
            {
                return this.description;
            }

            set
            {
                this.description = value;

                this.OnPropertyChanged("Description");
            }
        }

        public string InsertionMessage
        {
            get
            {
                return this.insertionMessage;
            }

            set
            {
                this.insertionMessage = value;

                this.OnPropertyChanged("InsertionMessage");
            }
        }

        public bool IsSelectionDriveEnable
        {
            get
            {
                return this.isSelectionDriveEnable;
            }

            set
            {
                this.isSelectionDriveEnable = value;

                this.OnPropertyChanged("IsSelectionDriveEnable");
            }
        }

        public ICommand ValidateSelectDriveCommand { get; private set; }

        public ICommand CancelSelectDriveCommand { get; private set; }

        #endregion


        // non statics method
        #region Methods

        private void BgwWaitmediaRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Yes disables selection and keeps the insertion message; No clears the message and
            // enables selection.
            if (System.Windows.MessageBox.Show("No Odd Plugged?", "Simulator only", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                this.IsSelectionDriveEnable = false;
            }
            else
            {
                this.InsertionMessage = string.Empty;
                this.IsSelectionDriveEnable = true;
            }
        }

        #region Command Methods

        /// <summary>
        /// Unlike the other handlers this is an instance method, because it depends on the flag set
        /// when the worker completes.
        /// </summary>
        private bool OnCanValidateSelectDrive(object o)
        {
            return this.IsSelectionDriveEnable;
        }

        #endregion

        #endregion
        private string description;

        private string insertionMessage;

        private bool isSelectionDriveEnable;
    }
}
