using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using STUICore.Core;
using STUICore.Logging;
using STUIMvvmCommon.ViewModel;
using System.Windows.Forms;
using TranslateFrmk;

namespace WeldeVia.Implementation.Update
{
    /// <summary>
    /// WhatsNewPopupViewModel class is used to handle the user actions on check
    /// </summary>
    internal class WhatsNewPopupViewModel : ViewModelBase
    {
        private bool automaticalyCheckUpdate;
        private bool isChecked;
        private Uri frameSource;
        private string webUpdateDescription;
        
        /// <summary>
        /// Initialize a new instance of the WhatsNewPopupViewModel.
        /// </summary>
        public WhatsNewPopupViewModel()
        {
            UpdateNowCommand = new DelegateCommand<object>(UpdateNow);
            CheckBoxCommand = new DelegateCommand<object>(CheckBoxChecked);
            // This constructor fetches the update info itself. The other constructor takes info
            // that has already been fetched.
            ChangeLabel(STUICore.Core.UpdateManager.GetInstance().GetWebUpdateInfo());
        }

        public WhatsNewPopupViewModel(STUICore.UpdateService.WebUpdateInfo webUpdateInfo )
        {
            UpdateNowCommand = new DelegateCommand<object>(UpdateNow);
            CheckBoxCommand = new DelegateCommand<object>(CheckBoxChecked);
           ChangeLabel(webUpdateInfo);
        }
        /// <summary>
        /// Gets the update now command.
        /// </summary>
        public ICommand UpdateNowCommand { get; private set; }

        /// <summary>
        /// Gets the check box command.
        /// </summary>
        public ICommand CheckBoxCommand { get; private set; }

        /// <summary>
        /// Gets or sets th update automatically state
        /// </summary>
        public bool AutomaticalyCheckUpdate
        {
            get { return this.automaticalyCheckUpdate; }
            set
            {
                this.automaticalyCheckUpdate = value;
                OnPropertyChanged("AutomaticalyCheckUpdate");
            }
        }

        /// <summary>
        /// Gets or sets the checked state
        /// </summary>
        public bool Checked
        {
            get { return this.isChecked; }

            set
            {
                if (value != this.isChecked)
                {
                    this.isChecked = value;
                    this.OnPropertyChanged("Checked");
                }
            }
        }

        /// <summary>
        /// Gets or sets the frame source
        /// </summary>
        public Uri FrameSource
        {
            get { return this.frameSource; }
            set
            {
                this.frameSource = value;
                OnPropertyChanged("FrameSource");
            }
        }

        /// <summary>
        /// Gets or sets the web update description
        /// </summary>
        public string WebUpdateDescription
        {
            get { return this.webUpdateDescription; }
            set
            {
                this.webUpdateDescription = value;
                OnPropertyChanged("WebUpdateDescription");
            }
        }

        /// <summary>
        /// Change label in function of state
        /// </summary>
        /// <param name="webUpdateInfo">
        ///The webupdate information.
        ///</param>
        private void ChangeLabel(STUICore.UpdateService.WebUpdateInfo webUpdateInfo)
        {
            // With null info, the version and URL stay null. The description is then formatted
            // with an empty version, and FrameSource keeps its previous value.
            string newVersionNumber = null;
            string versionDescriptionUrl = null;

            if (webUpdateInfo != null)
            {
                newVersionNumber = webUpdateInfo.VersionNumber;
                versionDescriptionUrl = webUpdateInfo.VersionDescriptionUrl;
            }

            this.WebUpdateDescription = string.Format(GenericTranslateManager.GetInstance().getValueByKey("IDS_UPDATES_003"), newVersionNumber);

                if (versionDescriptionUrl != null)
                {
                    try
                    {
                        // A malformed or relative URL throws here. The message is logged and the
                        // frame keeps its previous source.
                        this.FrameSource = new Uri(versionDescriptionUrl);
                    }
                    catch (Exception ex)
                    {
                        UILoger.Log(ex.Message);
                    }
                }
        }
        
        /// <summary>
        /// Stores the checkbox state in the registry.
        /// </summary>
        /// <param name="o">
        ///The o.
        ///</param>
        private void CheckBoxChecked(object o)
        {
            // Writes the current Checked value as the text "True" or "False".
            RegistryHelper.WriteInRegistryDataSafe("TorririoUpdate", this.Checked.ToString());
        }

        private void UpdateNow(object obj)
        {
            // The popup closes before setup is launched. If the launch fails, the application
            // keeps running with the popup gone and only a log entry.
            this.OnRequestClose(obj);
            try
            {
               ProcessStartInfo procInfo = new ProcessStartInfo { Arguments = "/webupdate", FileName = "TorririoFactorySetup.exe" };
               Process.Start(procInfo);
               // Both the WPF application and the WinForms loop are stopped, so the process ends
               // once setup has started.
               System.Windows.Application.Current.Shutdown();
               System.Windows.Forms.Application.Exit();
               
            }
            catch (Exception ex)
            {
                UILoger.Log(string.Format("Error while calling Web Update: {0}", ex.Message));
            }
        }
    }
}
