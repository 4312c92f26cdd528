/*
 * Backs the first step of the simulated OS media flow. It starts with USB selected and a fixed
 * description, and its single command moves on to drive selection.
 */
namespace WeldeVia.Simulation.OsMedia
{
    using System.Windows.Input;

    using STUIMvvmCommon.ViewModel;

    using STUIViews.Common;

    public class MediaDeviceSelectionViewModel : ViewModelBase
    {
        #region Constructors

        public MediaDeviceSelectionViewModel()
        {
            this.ValidateMediaDeviceCommand = new DelegateCommand<object>(ValidateMediaDevice, OnCanValidateMediaDevice);

            this.IsUsb = true;
            this.Description = "Os Media description text";
        }

        #endregion
        
        // statics functions
        #region static methods
        #region Command Methods

        private static bool OnCanValidateMediaDevice(object o)
        {
            return true;
        }

        #endregion


        /// <summary>
        /// Creating a MediaSelectDriveViewModel starts its five-second background wait immediately,
        /// so that view's prompt appears shortly after this navigation.
        /// </summary>
        private static void ValidateMediaDevice(object o)
        {
            var view = new MediaSelectDrive();
            view.VM = new MediaSelectDriveViewModel();

            STUIMvvmCommon.View.ViewBase.ChangeSubView(view, true);
        }

        #endregion
        #region Propieties

        /// <summary>
        /// The setters of Description and IsUsb raise PropertyChanged on every assignment, even
        /// when the value is the same.
        /// </summary>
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

        public bool IsUsb
        {
            get
            {
                return this.isUsb;
            }

            set
            {
                this.isUsb = value;

                this.OnPropertyChanged("IsUsb");
            }
        }


        #endregion

        #region Navigation

        public ICommand ValidateMediaDeviceCommand { get; private set; }

        #endregion
        #region Constant

        private string description;

        private bool isUsb;

        #endregion
    }
}
