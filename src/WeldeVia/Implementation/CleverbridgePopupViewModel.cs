namespace WeldeVia.Implementation
{
    using System;
    using STUIMvvmCommon.ViewModel;

    /// <summary>
    /// View model of the Cleverbridge purchase page popup: the page to show and the browser that shows it
    /// </summary>
    public class CleverbridgePopupViewModel : ViewModelBase
    {
        private Uri frameSource;

        private object frameContent;

        /// <summary>
        /// The type of the view model that opened the popup
        /// </summary>
        private readonly Type caller;

        public CleverbridgePopupViewModel(Type caller)
        {
            this.caller = caller;
        }

        public Uri FrameSource
        {
            get
            {
                return this.frameSource;
            }

            set
            {
                this.frameSource = value;
                this.OnPropertyChanged("FrameSource");
            }
        }

        /// <summary>
        /// Gets or sets the browser control showing the page (set by the view, read to scrape the page)
        /// </summary>
        public object FrameContent
        {
            get
            {
                return this.frameContent;
            }

            set
            {
                this.frameContent = value;
                this.OnPropertyChanged("FrameContent");
            }
        }
    }
}
