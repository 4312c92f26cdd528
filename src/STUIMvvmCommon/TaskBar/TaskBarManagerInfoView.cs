namespace STUIMvvmCommon.TaskBar
{
    using System;
    using System.Windows;
    using System.Windows.Shell;

    /// <summary>
    /// The progress of the running process on the main window's taskbar button.
    /// The state is kept in plain fields and applied to the main window when there is one.
    /// </summary>
    public class TaskBarManagerInfoView
    {
        private static readonly TaskBarManagerInfoView Instance = new TaskBarManagerInfoView();

        private string description;

        private int progressState;

        private double progressValue;

        private TaskBarManagerInfoView()
        {
        }

        public string Description
        {
            get { return this.description; }
            set { this.description = value; this.Apply(); }
        }

        public TaskbarItemProgressState ProgressState
        {
            get { return (TaskbarItemProgressState)this.progressState; }
            set { this.progressState = (int)value; this.Apply(); }
        }

        /// <summary>
        /// Progress in percent (0 to 100).
        /// </summary>
        public double ProgressValue
        {
            get { return this.progressValue; }
            set { this.progressValue = value; this.Apply(); }
        }

        /// <summary>
        /// The protection index, shown in the description while no process runs.
        /// </summary>
        public int idxProtection { get; set; }

        public static TaskBarManagerInfoView GetInstance()
        {
            return Instance;
        }

        /// <summary>
        /// The process is over: a full bar, green on success, red on failure.
        /// </summary>
        public void EndState(bool success)
        {
            this.progressState = (int)(success ? TaskbarItemProgressState.Normal : TaskbarItemProgressState.Error);
            this.progressValue = 100;
            this.Apply();
        }

        /// <summary>
        /// No process: no progress on the taskbar button.
        /// </summary>
        public void ResetState()
        {
            this.progressState = (int)TaskbarItemProgressState.None;
            this.progressValue = 0;
            this.description = string.Format("Protection index: {0}%", this.idxProtection);
            this.Apply();
        }

        private void Apply()
        {
            try
            {
                this.ApplyToMainWindow();
            }
            catch (Exception)
            {
                // No WPF here (Mono) or no application: nothing to show the state on.
            }
        }

        private void ApplyToMainWindow()
        {
            var application = Application.Current;
            if (application == null)
            {
                return;
            }

            string text = this.description;
            var state = (TaskbarItemProgressState)this.progressState;
            double value = this.progressValue / 100;
            application.Dispatcher.BeginInvoke((Action)(() =>
            {
                var window = application.MainWindow;
                if (window == null)
                {
                    return;
                }

                if (window.TaskbarItemInfo == null)
                {
                    window.TaskbarItemInfo = new TaskbarItemInfo();
                }

                window.TaskbarItemInfo.Description = text;
                window.TaskbarItemInfo.ProgressState = state;
                window.TaskbarItemInfo.ProgressValue = value;
            }));
        }
    }
}
