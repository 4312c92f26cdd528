using STUIMvvmCommon.ViewModel;
using STUICore.Eula;

namespace WeldeVia
{
    /// <summary>
    /// Manages the window to be displayed when user is using an unsupported version of DBR
    /// </summary>
    public class InvalidEnvironmentWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// message on the window
        /// </summary>
        private string message;

        /// <summary>
        /// acess to message
        /// </summary>
        public string Message
        {
            // The constructor sets nothing, so Message is null until it is assigned.
            get
            {
                return this.message;
            }

            set
            {
                // Strings compare by value, so assigning identical text raises no PropertyChanged.
                if (this.message != value)
                {
                    this.message = value;
                    OnPropertyChanged("Message");
                }
            }
        }

        /// <summary>
        /// constructor
        /// </summary>
        public InvalidEnvironmentWindowViewModel()
        {
            
        }
    }
}
