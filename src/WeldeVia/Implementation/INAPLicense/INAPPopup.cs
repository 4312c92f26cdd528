using STUIMvvmCommon.ViewModel;
using System;

namespace WeldeVia.Implementation.INAPLicense
{
    public class INAPPopup : ViewModelBase
    {
        private Uri source;

        private bool isVisible;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="source">The source view</param>
        public INAPPopup(String source)
        {
            // new Uri(string) needs an absolute URI; a relative path throws UriFormatException and
            // null throws ArgumentNullException.
            this.Source = new Uri(source);
        }

        /// <summary>
        /// Path to the view
        /// </summary>
        public Uri Source
        {
            get
            {
                return source;
            }

            set
            {
                this.source = value;
                OnPropertyChanged("Source");
            }
        }

        /// <summary>
        /// Determines if the popup is visible
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return this.isVisible;
            }
            set
            {
                // Notifies only on a real change, so repeated ShowPopup calls raise no extra
                // events.
                if (this.isVisible != value)
                {
                    this.isVisible = value;
                    OnPropertyChanged("IsVisible");
                }
            }
        }

        /// <summary>
        /// Shows the popup (set the visibility to visible)
        /// </summary>
        public void ShowPopup()
        {
            // There is no matching hide method; IsVisible has to be set to false directly.
            this.IsVisible = true;
            
        }

    }

}
