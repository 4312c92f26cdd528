/*
 * Handles cancelling a simulated disc burn. The command asks for confirmation through the dialog
 * service and, on Yes, returns to device selection.
 */
namespace WeldeVia.Simulation.OsMedia
{
    using System.Windows.Input;

    using STUIMvvmCommon.Service;
    using STUIMvvmCommon.View;
    using STUIMvvmCommon.ViewModel;

    using STUIViews.Common;

    public class MediaCreationViewModel : ViewModelBase
    {
        #region Constructors

        public MediaCreationViewModel()
        {
            this.CancelBurningCommand = new DelegateCommand<object>(CancelBurning, OnCanCancelBurning);

            // Resolved once, from the ServiceLocator. ViewModelImplementationFactory registers
            // DialogService there when its single instance is first created.
            this.dialogService = ServiceLocator.Resolve<IDialogService>();
        }

        #endregion

        // statics functions
        #region static methods

        private static bool OnCanCancelBurning(object o)
        {
            return true;
        }

        #endregion

        #region Navigation

        public ICommand CancelBurningCommand { get; private set; }

        #endregion

        #region Methods

        #region Command methods

        private void CancelBurning(object o)
        {
            var result = this.dialogService.ShowMessageBox("Cancel caption", "title", MessageBoxButton.YesNoCancel, System.Windows.MessageBoxImage.Warning);

            // No and Cancel both leave the burn view in place; only Yes navigates away.
            if(result == MessageBoxResult.Yes)
                {
                    MediaDeviceSelection view = new MediaDeviceSelection();
                    view.VM = new MediaDeviceSelectionViewModel();

                    ViewBase.ChangeSubView(view, true);
                }
        }

        #endregion

        #endregion

        private readonly IDialogService dialogService;
    }
}
