#region Usings

using STUICore.ActivityLog;
using STUIViews;
using STUIViews.ActivityLog;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using STUICore.Pipe;
using WCFComm;

#endregion

namespace WeldeVia.Implementation.ActivityLog
{
    /// <summary>
    /// Shows the activity log newest first. The log is read on a thread-pool thread, so the
    /// constructor returns before the list is filled.
    /// </summary>
    public class ActivityLogViewModel : STUIMvvmCommon.ViewModel.ViewModelBase
    {
        #region Fields

        /// <summary>
        ///     Activity log handler
        /// </summary>
        private readonly ActivityLogHandler handler;

        /// <summary>
        ///     A list of log information info containing the activity log exported.
        /// </summary>
        private List<LogInfo> activityList;

        /// <summary>
        /// Is viewmodel busy
        /// </summary>
        private bool isBusy;

        #endregion

        #region Constructor

        /// <summary>
        ///     Initialise a new instance of the <see cref="ActivityLogViewModel" /> class.
        /// </summary>
        public ActivityLogViewModel()
        {
            // Set before the load is queued so the view starts busy. FillActivityLogInformation
            // clears it when the load ends.
            IsBusy = true;
            this.OpenBackCommand = new STUIMvvmCommon.ViewModel.DelegateCommand<object>(OpenBack, OnCanOpenBack);
            this.ClearLogCommand = new STUIMvvmCommon.ViewModel.DelegateCommand<object>(ClearLog);
            this.handler = ActivityLogHandler.Instance;
            ThreadPool.QueueUserWorkItem(this.FillActivityLogInformation);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a boolean is viewmodel is busy.
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                if (isBusy != value)
                {
                    isBusy = value;
                    OnPropertyChanged("IsBusy");
                }
            }
        }

        /// <summary>
        ///     Gets or sets a list of activity.
        /// </summary>
        public List<LogInfo> ActivityList
        {
            get { return this.activityList; }
            set
            {
                this.activityList = value;
                this.OnPropertyChanged("ActivityList");
            }
        }

        /// <summary>
        /// Gets or sets a command to close the page.
        /// </summary>
        public ICommand OpenBackCommand { get; private set; }

        /// <summary>
        /// Gets or sets a command to clear the log
        /// </summary>
        public ICommand ClearLogCommand { get; private set; }

        #endregion

        /// <summary>
        /// Back is always enabled.
        /// </summary>
        private static bool OnCanOpenBack(object o)
        {
            return true;
        }

        /// <summary>
        /// Method called when back is clicked
        /// </summary>
        private static void OpenBack(object o)
        {
			// Back always builds a fresh Home view with a new view model.
			var view = new Home();
            view.VM = new HomeViewModel();
            STUIMvvmCommon.View.ViewBase.ChangeMainView(view, true);
        }

        /// <summary>
        ///     Fill the activity log information datagrid in the main page.
        /// </summary>
        private void FillActivityLogInformation(object state)
        {
            try
            {
                this.handler.ReadActivityLog();
                this.ActivityList = this.handler.LogInfos.AsParallel().OrderByDescending(x => x.Date).ToList();
            }
            catch
            {
                // If reading or sorting throws, whatever the handler already holds is shown,
                // unsorted.
                this.ActivityList = this.handler.LogInfos;
            }
            // Reached on both the success and the fallback path, so the busy indicator is cleared
            // either way.
            IsBusy = false;
        }

        /// <summary>
        /// Method to clear content log.
        /// </summary>
        private void ClearLog(object o)
        {
            // Order: clear the stored log, ask for the toast over the pipe, then empty the list
            // locally instead of reading the log again.
            this.handler.ClearLog();
            PipeClient.sendMsg(ToasterMessageEnum.MessageReportsDeleted.ToString());
            this.ActivityList = new List<LogInfo>();
        }
    }
}
