/*
 * Shows the restore error messages passed in at construction and offers a way back to the home
 * screen.
 */
using System.Collections.Generic;
using System.Windows.Input;
using STUIMvvmCommon.Service;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using STUIViews;

namespace WeldeVia.Implementation.Restore.Data
{
    public class RestoreLogViewModel : ViewModelBase
    {
        List<string> errors;
        /// <summary>
        /// The caller's list instance is stored as ErrorsList. Both commands share the same Exit
        /// handler and the same always-true enable check.
        /// </summary>
        public RestoreLogViewModel(List<string> errors)
        {
            this.ExitCommand = new DelegateCommand<object>(Exit, OnCanExit);
            this.OpenBackCommand = new DelegateCommand<object>(Exit, OnCanExit);
            this.ErrorsList = errors;
        }
        #region Commands implementations
        public ICommand OpenBackCommand { get; set; }

        public ICommand ExitCommand { get; set; }
        #endregion

        public List<string> ErrorsList
        {
            get { return errors; }
            set
            {
                errors = value;
                OnPropertyChanged("ErrorsList");
            }
        }

        #region Relay commands implementation

        /// <summary>
        /// Both exit paths end here, showing a new home view with a fresh HomeViewModel.
        /// </summary>
        private static void Exit(object o)
        {
            STUIViews.Home home = new STUIViews.Home();
            home.VM = new HomeViewModel();
            ViewBase.ChangeMainView(home, true);
        }
        #endregion
        #region Relay commands enables
        private static bool OnCanExit(object o)
        {
            return true;
        }
        #endregion
    }
}
