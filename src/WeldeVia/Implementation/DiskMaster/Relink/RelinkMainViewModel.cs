namespace WeldeVia.Implementation.DiskMaster.Relink
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Input;
    using STUIComponents.RescueDisk;
    using STUICore.Backup.SystemBackup;
    using STUICore.Core;
    using STUICore.Logging;
    using STUIMvvmCommon.Service;
    using STUIMvvmCommon.ViewModel;
    using WeldeVia.Helper;
    using TranslateFrmk;

    /// <summary>
    /// Class which manages relink operations.
    /// </summary>
    public class RelinkMainViewModel : ViewModelBase
    {
        /// <summary>
        /// Master Disk object.
        /// </summary>
        private readonly StMasterDiskHelper masterDiskHelper;

        /// <summary>
        /// Relink Rescue disk command enabled.
        /// </summary>
        private bool isRelinkCommandEnable;

        /// <summary>
        /// Indicates whether relink process is running.
        /// </summary>
        private bool isRelinkProcessRunning;

        /// <summary>
        /// Rescue disks collection.
        /// </summary>
        private ObservableCollection<BkpDrvInfo> rescueDisks;

        /// <summary>
        ///  Relink rescue disk disk background worker.
        /// </summary>
        private AbortableBackgroundWorker bgwRelinkDiskSize;

        /// <summary>
        /// Initializes a new instance of the <see cref="RelinkMainViewModel" /> class.
        /// </summary>
        public RelinkMainViewModel()
        {
            // Init
            this.masterDiskHelper = new StMasterDiskHelper { GetAvailableDrivesListDone = this.UpdateAvailableDrives, GetLetter = this.UpdateRescueDiskLetter };
            // OnCanRelinkRescueDisk always returns true, so IsRelinkCommandEnable is the only flag
            // here that tracks whether a new relink may start.
            this.RelinkCommand = new DelegateCommand<object>(this.RelinkRescueDisk, OnCanRelinkRescueDisk);
            this.IsRelinkProcessRunning = false;

            // Im USB Detection
            SystemEnvironment.GetInstance().SystemDeviceHelper.ExternalDriveDetectionEvent += this.SystemDeviceHelperExternalDriveDetectionEvent;

            // Enable relink
            this.IsRelinkCommandEnable = true;
        }

        /// <summary>
        /// Gets relink command enable boolean.
        /// </summary>
        public bool IsRelinkCommandEnable
        {
            get
            {
                return this.isRelinkCommandEnable;
            }

            set
            {
                this.isRelinkCommandEnable = value;
                this.OnPropertyChanged("IsRelinkCommandEnable");
            }
        }

        /// <summary>
        /// Gets a value indicating whether as long as relink process is running.
        /// </summary>
        public bool IsRelinkProcessRunning
        {
            get
            {
                return this.isRelinkProcessRunning;
            }

            set
            {
                this.isRelinkProcessRunning = value;
                this.OnPropertyChanged("IsRelinkProcessRunning");
            }
        }

        /// <summary>
        /// Gets the Relink Rescue disk command.
        /// </summary>
        public ICommand RelinkCommand { get; private set; }

        /// <summary>
        /// Abstract implementation whichs closes this vm.
        /// </summary>
        public override void CancelAction()
        {
            this.Cleanup();
        }

        /// <summary>
        /// Abstract implementation whichs clear this vm.
        /// </summary>
        public override void ClearEvent()
        {
            this.Cleanup();
        }

        /// <summary>
        /// Indicates whether Relink Rescue disk command can be executed
        /// </summary>
        /// <param name="o">O param.</param>
        /// <returns>true/false</returns>
        private static bool OnCanRelinkRescueDisk(object o)
        {
            return true;
        }

        /// <summary>
        /// Clean process, dispose backgroundworker.
        /// </summary>
        private void Cleanup()
        {
            if (this.bgwRelinkDiskSize != null)
            {
                // Abort is called only while the worker is busy. Dispose is called either way.
                if (this.bgwRelinkDiskSize.IsBusy)
                {
                    UILoger.Log("Relink Disk Size Aborting.. ", LogLevelEnum.Verbose);
                    this.bgwRelinkDiskSize.Abort();
                }

                this.bgwRelinkDiskSize.Dispose();
            }
        }

        /// <summary>
        /// Update rescue disk letter
        /// </summary>
        /// <param name="letter">Rescue disk letter</param>
        private void UpdateRescueDiskLetter(string letter)
        {
            UILoger.Log("Rescue disk letter is : " + letter);
            if (!string.IsNullOrEmpty(letter))
            {
                // Keeps only the first two characters, e.g. "E:\" becomes "E:". A one-character
                // letter makes Substring throw ArgumentOutOfRangeException.
                letter = letter.Substring(0, 2);
            }

            UILoger.Log("Rescue disk letter is now : " + letter);
            // rescueDisks is assigned only in UpdateAvailableDrives, just before
            // GetRescueDiskLetter is called, so this callback relies on the drive-list callback
            // having run first.
            foreach (var rescueDisk in this.rescueDisks)
            {
                // Relink is refused when any listed drive has the same letter as the rescue disk,
                // and the message names that letter. A null letter fails every comparison and goes
                // on to MakeRelink.
                if (rescueDisk.DriveLetter.Equals(letter))
                {
                    string message = string.Format(GenericTranslateManager.GetInstance().getValueByKey("IDS_RDIS_071"), letter);
                    ViewModelFactory.ShowMessageBox(message, MessageBoxButton.OK, null);
                    return;
                }
            }

            this.MakeRelink();
        }

        /// <summary>
        /// Update combobox of available rescue disks
        /// </summary>
        /// <param name="observableCollection">Collection of available rescue disks</param>
        private void UpdateAvailableDrives(ObservableCollection<BkpDrvInfo> observableCollection)
        {
            // An empty list shows a message and stops without starting a relink, and rescueDisks
            // keeps its previous value. A null collection makes Any() throw.
            if (!observableCollection.Any())
            {
                ViewModelFactory.ShowMessageBox(GenericTranslateManager.GetInstance().getValueByKey("IDS_RDIS_070"), MessageBoxButton.OK, null);
                UILoger.Log("No StMasterDisk detected");

                return;
            }

            this.rescueDisks = observableCollection;
            this.masterDiskHelper.GetRescueDiskLetter();
        }

        /// <summary>
        ///  External hardisk event.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="args">Event args.</param>
        private void SystemDeviceHelperExternalDriveDetectionEvent(object sender, DeviceDetectionEventArgs args)
        {
        }

        /// <summary>
        /// Get refree disk sizes
        /// </summary>
        private void MakeRelink()
        {
            // The command stays disabled until RelinkMessageCallBack runs after the user closes
            // the result message.
            this.IsRelinkCommandEnable = false;
            this.IsRelinkProcessRunning = true;

            // A new worker is created on every run, and Cleanup only reaches the most recent one.
            this.bgwRelinkDiskSize = new AbortableBackgroundWorker();
            this.bgwRelinkDiskSize.DoWork += this.BgwRelinkDiskDoWork;
            this.bgwRelinkDiskSize.RunWorkerCompleted += this.BgwRelinkDiskRunWorkerCompleted;
            this.bgwRelinkDiskSize.RunWorkerAsync();
        }

        /// <summary>
        /// Relink rescue disk command
        /// </summary>
        /// <param name="o">O param.</param>
        private void RelinkRescueDisk(object o)
        {
            this.masterDiskHelper.GetMasterDiskDrivesList();
        }

        /// <summary>
        /// Background worker relink disk works method
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event args .</param>
        private void BgwRelinkDiskDoWork(object sender, DoWorkEventArgs e)
        {
            var master = new StMasterDiskHandler();
            e.Result = master.RelinkEntryForCurrentComputer();
        }

        /// <summary>
        /// Background worker work done relink disk
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event args .</param>
        private void BgwRelinkDiskRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.IsRelinkProcessRunning = false;
            // A cancelled run shows no message, so RelinkMessageCallBack never runs and the
            // command stays disabled.
            if (e.Cancelled)
            {
                return;
            }

            // An exception, a result that is not an ErrorCode, or any code other than Success and
            // PathNotFound all fall through to the generic error message below.
            if (e.Error == null && e.Result is ErrorCode)
            {
                if (e.Result.Equals(ErrorCode.Success))
                {
                    ViewModelFactory.ShowMessageBox(GenericTranslateManager.GetInstance().getValueByKey("IDS_RDIS_048"), MessageBoxButton.OK, this.RelinkMessageCallBack);
                    return;
                }

                if (e.Result.Equals(ErrorCode.PathNotFound))
                {
                    ViewModelFactory.ShowMessageBox(GenericTranslateManager.GetInstance().getValueByKey("IDS_RDIS_069"), MessageBoxButton.OK, this.RelinkMessageCallBack);
                    return;
                }
            }

            ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_008"), MessageBoxButton.OK, this.RelinkMessageCallBack);
        }

        /// <summary>
        /// Dialogresult message
        /// </summary>
        /// <param name="messageBoxResult">MessageBox result</param>
        /// <returns>Return true if ok</returns>
        private bool RelinkMessageCallBack(MessageBoxResult messageBoxResult)
        {
            // Every result message re-enables the command through this callback, whether the
            // relink succeeded or failed.
            this.IsRelinkCommandEnable = true;

            return true;
        }
    }
}
