using System.Collections.Generic;
using System.Windows.Input;
using STUIComponents.AppDrvRestore;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using STUIViews.Restore;
using STUIViews.Restore.AdrRestore;

namespace WeldeVia.Implementation.Restore.Adr
{
    /// <summary>
    /// Shows how many drivers each category holds and opens the driver list for the chosen
    /// category. The counts are read once, when the view model is constructed.
    /// </summary>
    public class DriversCategoryViewModel : ViewModelBase
    {
        private bool isSelectionStarted;
        private Dictionary<DriverType, int> driversCategoriesCount;
        private int networkCount;
        private int inputCount;
        private int printerCount;
        private int displayCount;
        private int soundCount;
        private int othersCount;

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DriversCategoryViewModel"/> class.
        /// </summary>
        public DriversCategoryViewModel()
        {
            // Every can-execute handler below returns true, so each command stays enabled, even
            // for a category whose count is zero.
            OpenBackCommand = new DelegateCommand<object>(OpenBack, OnCanOpenBack);
            OpenNetworkListCommand = new DelegateCommand<object>(OpenNetworkList, OnCanOpenNetworkList);
            OpenInputListCommand = new DelegateCommand<object>(OpenInputList, OnCanOpenInputList);
            OpenPrinterListCommand = new DelegateCommand<object>(OpenPrinterList, OnCanOpenPrinterList);
            OpenDisplayListCommand = new DelegateCommand<object>(OpenDisplayList, OnCanOpenDisplayList);
            OpenSoundListCommand = new DelegateCommand<object>(OpenSoundList, OnCanOpenSoundList);
            OpenOthersListCommand = new DelegateCommand<object>(OpenOthersList, OnCanOpenOthersList);

            // False is also the field's default, so the setter sees no change here and raises no
            // PropertyChanged.
            IsSelectionStarted = false;

            // Counts come from a new handler each time a view model is built, so navigating back
            // to this view reloads them.
            AppDrvHandler adrHandler = new AppDrvHandler();
            DriversCategoriesCount = adrHandler.GetDriversNumber();

            // Must follow the assignment above, because it reads DriversCategoriesCount. Assigning
            // that property later does not refresh the six counts; only this call copies them.
            UpdateCategoriesCount();

        }
        #endregion

        #region Proprieties

        /// <summary>
        /// Gets the open back command.
        /// </summary>
        public ICommand OpenBackCommand { get; private set; }

        /// <summary>
        /// Gets the open network list command.
        /// </summary>
        public ICommand OpenNetworkListCommand { get; private set; }

        /// <summary>
        /// Gets the open input list command.
        /// </summary>
        public ICommand OpenInputListCommand { get; private set; }

        /// <summary>
        /// Gets the open printer list command.
        /// </summary>
        public ICommand OpenPrinterListCommand { get; private set; }

        /// <summary>
        /// Gets the open display list command.
        /// </summary>
        public ICommand OpenDisplayListCommand { get; private set; }

        /// <summary>
        /// Gets the open sound list command.
        /// </summary>
        public ICommand OpenSoundListCommand { get; private set; }

        /// <summary>
        /// Gets the open others list command.
        /// </summary>
        public ICommand OpenOthersListCommand { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the selection is started.
        /// </summary>
        public bool IsSelectionStarted
        {
            get { return isSelectionStarted; }
            set
            {
                // Raising only on a real change avoids redundant notifications to bound views.
                if (value != isSelectionStarted)
                {
                    isSelectionStarted = value;
                    OnPropertyChanged("IsSelectionStarted");
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, this one raises PropertyChanged on every set, even when the
        /// same dictionary is assigned again.
        /// </summary>
        public Dictionary<DriverType, int> DriversCategoriesCount
        {
            get { return driversCategoriesCount; }
            set
            {
                driversCategoriesCount = value;
                OnPropertyChanged("DriversCategoriesCount");
            }
        }

        public int NetworkCount
        {
            get { return networkCount; }
            set
            {
                if (value != networkCount)
                {
                    networkCount = value;
                    OnPropertyChanged("NetworkCount");
                }
            }
        }

        public int InputCount
        {
            get { return inputCount; }
            set
            {
                if (value != inputCount)
                {
                    inputCount = value;
                    OnPropertyChanged("InputCount");
                }
            }
        }

        public int PrinterCount
        {
            get { return printerCount; }
            set
            {
                if (value != printerCount)
                {
                    printerCount = value;
                    OnPropertyChanged("PrinterCount");
                }
            }
        }

        public int DisplayCount
        {
            get { return displayCount; }
            set
            {
                if (value != displayCount)
                {
                    displayCount = value;
                    OnPropertyChanged("DisplayCount");
                }
            }
        }

        public int SoundCount
        {
            get { return soundCount; }
            set
            {
                if (value != soundCount)
                {
                    soundCount = value;
                    OnPropertyChanged("SoundCount");
                }
            }
        }

        public int OthersCount
        {
            get { return othersCount; }
            set
            {
                if (value != othersCount)
                {
                    othersCount = value;
                    OnPropertyChanged("OthersCount");
                }
            }
        }

        #endregion

        /// <summary>
        /// Builds a new restore main view and view model rather than returning to an earlier
        /// instance, then installs the ADR main view as the sub view.
        /// </summary>
        private static void OpenBack(object o)
        {
            var restoreMainViewModel = new RestoreMainViewModel();
            var restoreMain = new RestoreMain
            {
                VM = restoreMainViewModel
            };

            ViewBase.ChangeMainView(restoreMain, true);
            // Set on the new view model only after its view has been installed as the main view.
            restoreMainViewModel.SelectedFeatureIndex = 2;

            var adrRestoreMainView = new MainView
            {
                VM = new AdrRestoreMainViewModel()
            };

            ViewBase.ChangeSubView(adrRestoreMainView, true);
        }

        #region Open driver list

        /// <summary>
        /// Shared by all six list commands. This path always sets the recovery type to Driver; only
        /// the driver type varies.
        /// </summary>
        private static void OpenDriverList(DriverType driverType)
        {
            // The selection lives on the application-wide instance and is written before
            // AdrListViewModel is constructed. Anything that view model reads from it therefore
            // already holds this category.
            ApplicationEnvironment.GetInstance().AppDrvRestoreUserSelection.RecoveryType = RecoveryType.Driver;
            ApplicationEnvironment.GetInstance().AppDrvRestoreUserSelection.DriverType = driverType;

            AdrListView adrListView = new AdrListView
            {
                VM = new AdrListViewModel()
            };

            ViewBase.ChangeMainView(adrListView, true);
        }
        #endregion

        #region Open list commands

        /// <summary>
        /// Navigates to the network list.
        /// </summary>
        /// <param name="o">The command argument.</param>
        private static void OpenNetworkList(object o)
        {
            OpenDriverList(DriverType.Network);
        }

        /// <summary>
        /// Navigates to the input list.
        /// </summary>
        /// <param name="o">The command argument.</param>
        private static void OpenInputList(object o)
        {
            OpenDriverList(DriverType.Input);
        }

        /// <summary>
        /// Navigates to the printer list.
        /// </summary>
        /// <param name="o">The command argument.</param>
        private static void OpenPrinterList(object o)
        {
            OpenDriverList(DriverType.Printer);
        }

        /// <summary>
        /// Navigates to the display list.
        /// </summary>
        /// <param name="o">The command argument.</param>
        private static void OpenDisplayList(object o)
        {
            OpenDriverList(DriverType.Display);
        }

        /// <summary>
        /// Navigates to the sound list.
        /// </summary>
        /// <param name="o">The command argument.</param>
        private static void OpenSoundList(object o)
        {
            OpenDriverList(DriverType.Sound);
        }

        /// <summary>
        /// Navigates to the others list.
        /// </summary>
        /// <param name="o">The command argument.</param>
        private static void OpenOthersList(object o)
        {
            OpenDriverList(DriverType.Others);
        }

        #endregion

        #region Can open commands
        /// <summary>
        /// Determines whether it can Open the back panel.
        /// </summary>
        /// <param name="o">The command parameter.</param>
        /// <returns>true if back panel can open</returns>
        private static bool OnCanOpenBack(object o)
        {
            return true;
        }

        /// <summary>
        /// Determines whether it can Open the network list.
        /// </summary>
        /// <param name="o">The command parameter.</param>
        /// <returns>true if the network list can open.</returns>
        private static bool OnCanOpenNetworkList(object o)
        {
            return true;
        }

        /// <summary>
        /// Determines whether it can Open the input list.
        /// </summary>
        /// <param name="o">The command parameter.</param>
        /// <returns>true if the input list can open.</returns>
        private static bool OnCanOpenInputList(object o)
        {
            return true;
        }

        /// <summary>
        /// Determines whether it can Open the printer list.
        /// </summary>
        /// <param name="o">The command parameter.</param>
        /// <returns>true if the printer list can open.</returns>
        private static bool OnCanOpenPrinterList(object o)
        {
            return true;
        }

        /// <summary>
        /// Determines whether it can Open the display list.
        /// </summary>
        /// <param name="o">The command parameter.</param>
        /// <returns>true if the display list can open.</returns>
        private static bool OnCanOpenDisplayList(object o)
        {
            return true;
        }

        /// <summary>
        /// Determines whether it can Open the sound list.
        /// </summary>
        /// <param name="o">The command parameter.</param>
        /// <returns>true if the sound list can open.</returns>
        private static bool OnCanOpenSoundList(object o)
        {
            return true;
        }

        /// <summary>
        /// Determines whether it can Open the others list.
        /// </summary>
        /// <param name="o">The command parameter.</param>
        /// <returns>true if the others list can open.</returns>
        private static bool OnCanOpenOthersList(object o)
        {
            return true;
        }
        #endregion

        /// <summary>
        /// Copies the per-category totals from the dictionary into the count properties. When the
        /// dictionary is null, every count keeps its current value, which is zero right after
        /// construction. A category missing from the dictionary also keeps its current value
        /// instead of being reset to zero.
        /// </summary>
        private void UpdateCategoriesCount()
        {
            if (DriversCategoriesCount == null)
                return;

            // Reused for each lookup; it is read only when TryGetValue returns true.
            int count;

            if (DriversCategoriesCount.TryGetValue(DriverType.Network, out count))
                networkCount = count;

            if (DriversCategoriesCount.TryGetValue(DriverType.Display, out count))
                DisplayCount = count;

            if (DriversCategoriesCount.TryGetValue(DriverType.Input, out count))
                InputCount = count;

            if (DriversCategoriesCount.TryGetValue(DriverType.Others, out count))
                OthersCount = count;

            if (DriversCategoriesCount.TryGetValue(DriverType.Printer, out count))
                PrinterCount = count;

            if (DriversCategoriesCount.TryGetValue(DriverType.Sound, out count))
                SoundCount = count;
        }
    }
}
