/*
 * Static entry point for creating view models. Each GetViewModel call refreshes the cached factory
 * from ViewModelImplementationFactory's singleton and then delegates to it. The message-box
 * delegates are settable hooks that hold whatever handler has been assigned.
 */
namespace WeldeVia
{
    using STUIMvvmCommon;
    using STUIMvvmCommon.ViewModel;
    using STUIViews;
    using DbrResources;

    public static class ViewModelFactory
    {
        #region Static Public Properties

        public static bool IsSimulationMode
        {
            get
            {
                return isSimulationMode;
            }

            set
            {
                isSimulationMode = value;
                // The refresh takes no input from the flag; it obtains the same singleton that
                // GetViewModel uses.
                SetViewModelFactory();
            }
        }

        public static ShowMessageBoxDelegate ShowMessageBox { get; set; }

        public static ShowMessageBoxDelegateExtended ShowMessageBoxExtended { get; set; }

        public static ShowQuotasMessageDelegate ShowQuotasMessage { get; set; }

        #endregion

        #region Public Methods and Operators

        public static ViewModelBase GetViewModel(ViewModelEnum viewModel)
        {
            SetViewModelFactory();
            // Returns null for any enum value that the implementation factory has no case for. The
            // first call also creates that factory, which registers its services.
            return viewModelFactory.GetViewModel(viewModel);
        }

        #endregion

        // Delegate to use to notify somebody that messagebox have to pop
        #region Delegates

        public delegate void ShowMessageBoxDelegate(string caption, STUIMvvmCommon.Service.MessageBoxButton messageBoxButton, MainWindow.DialogCallbackDelegate callback);

        /// <summary>
        /// Callers can omit the error code, which defaults to "SUCCESS", and can pass extra values
        /// through optionParams.
        /// </summary>
        public delegate void ShowMessageBoxDelegateExtended(
    string caption, STUIMvvmCommon.Service.MessageBoxButton messageBoxButton, MainWindow.DialogCallbackDelegate callback, string idErrorCode = "SUCCESS",
    params object[] optionParams);

        public delegate void ShowQuotasMessageDelegate(string message, MainWindow.QuotasDialogCallbackDelegate callback, int option);

        // Methods
        #region Private method

        private static void SetViewModelFactory()
        {
            viewModelFactory = ViewModelImplementationFactory.GetInstance();
        }

        #endregion

        #endregion

        #region Private Static Methods

        #endregion

        private static IViewModelFactory viewModelFactory;

        private static bool isSimulationMode;
    }
}
