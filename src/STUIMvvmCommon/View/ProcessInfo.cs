/*
 * Holds the display state of one process step and raises PropertyChanged, through Notifiable, on
 * every set so that bound views refresh. Setters do not compare the old and new values, so
 * assigning the same value still notifies.
 */
namespace STUIMvvmCommon.View
{
    using STUIMvvmCommon.ViewModel;

    /// <summary>
    /// One step of a process list (prepare, back up, index...).
    /// </summary>
    public class ProcessInfo : Notifiable
    {
        private string currentFile;
        private string description;
        private string descriptionEx;
        /// <summary>
        /// Starts as NotStarted, the enum's zero value, until a caller sets it.
        /// </summary>
        private ProcessControlState state;

        public string CurrentFile
        {
            get { return this.currentFile; }
            set { this.currentFile = value; this.OnPropertyChanged("CurrentFile"); }
        }

        public string Description
        {
            get { return this.description; }
            set { this.description = value; this.OnPropertyChanged("Description"); }
        }

        public string DescriptionEx
        {
            get { return this.descriptionEx; }
            set { this.descriptionEx = value; this.OnPropertyChanged("DescriptionEx"); }
        }

        public ProcessControlState State
        {
            get { return this.state; }
            set { this.state = value; this.OnPropertyChanged("State"); }
        }
    }
}
