namespace WeldeVia.Implementation
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using STUICore.Core;
    using STUIMvvmCommon.View;
    using STUIMvvmCommon.ViewModel;
    using STUIViews;

    /// <summary>
    /// Class which manages error page model.
    /// </summary>
    public class ErrorPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Checked flag.
        /// </summary>
        private bool _checked;

        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorPageViewModel" /> class.
        /// </summary>
        public ErrorPageViewModel()
        {
            this.CloseAppCommand = new DelegateCommand<object>(this.CloseApp);
        }

        /// <summary>
        /// Gets close application command.
        /// </summary>
        public ICommand CloseAppCommand { get; private set; }

        /// <summary>
        /// Gets or sets checked flag.
        /// </summary>
        public bool Checked
        {
            get
            {
                return this._checked;
            }

            set
            {
                this._checked = value;
                this.OnPropertyChanged("Checked");
            }
        }

        /// <summary>
        /// Close application procedure.
        /// </summary>
        /// <param name="obj">Object.</param>
        private void CloseApp(object obj)
        {
            // The checkbox means "do not remind again", so RemindRPErrorMsg stores its inverse:
            // checked writes "False".
            bool value = !this.Checked;
            RegistryHelper.WriteInRegistryDataSafe("RemindRPErrorMsg", value.ToString());
            // The application is not exited here; after saving the preference the main view is
            // replaced by a fresh Home with a new HomeViewModel.
            ViewBase viewBase = new Home();
            viewBase.VM = new HomeViewModel();
            ViewBase.ChangeMainView(viewBase, false);           
        }
    }
}
