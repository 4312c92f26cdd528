/*
 * Keeps a checkbox state for the view; running CheckBoxCommand writes that state to the registry
 * value DbrUpdate through RegistryHelper.
 */
using System.Windows.Input;
using STUICore.Core;
using STUIMvvmCommon.ViewModel;

namespace WeldeVia.Implementation.Update
{
    public class UpToDateViewModel : ViewModelBase
    {
        bool _checked;

        public bool Checked
        {
            get
            {
                return _checked;
            }
            set
            {
                _checked = value;
                OnPropertyChanged("Checked");
            }
        }

        public ICommand CheckBoxCommand { get; set; }

        public UpToDateViewModel()
        {
            CheckBoxCommand = new DelegateCommand<object>(CheckBoxChecked);
        }

        private void CheckBoxChecked(object o)
        {
            // Checked is read when the command runs and stored as the text "True" or "False".
            RegistryHelper.WriteInRegistryDataSafe("DbrUpdate", Checked.ToString());
        }
    }
}
