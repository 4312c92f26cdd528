/*
 * View-model for a window that holds one bindable string, Message; assigning it raises a
 * property-change notification named Message only when the new value differs from the stored one.
 */
using STUIMvvmCommon.ViewModel;
using System.Windows;
using STUIViews;
using TranslateFrmk;

namespace WeldeVia
{
	public class CrashWindowViewModel : ViewModelBase
    {
        private string message;

        public string Message
        {
            get { return message; }
            set
            {
                if (message != value)
                {
                    message = value;
                    OnPropertyChanged("Message");
                }
            }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public CrashWindowViewModel()
        {

        }



    }
}
