using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using STUICore.Core;
using STUIMvvmCommon.ViewModel;
using STUIMvvmCommon.View;
using ViewBase = STUIMvvmCommon.View.ViewBase;
using STUIComponents.Upgrade;
using System.Windows.Input;
using TranslateFrmk;
using STUIMvvmCommon.Service;
using STUICore.Logging;
using STUIViews.Backup;
using WeldeVia.Implementation.Backup;
using DialogCallbackDelegate = STUIViews.MainWindow.DialogCallbackDelegate;
using STUICore.Pulse;
using STUICore.DashBoard;


namespace WeldeVia.Implementation.Upgrade
{
    /// <summary>
    /// LocalUpgradePopupViewModel is used to handle the user actions on the Local Upgrade Popup.
    /// </summary>
    public class LocalUpgradePopupViewModel : ViewModelBase
    {
        private readonly CommandBindingCollection commandBindings = new CommandBindingCollection();
        private bool showValidate;
        private string key1;
        private string key2Section1;
        private string key22;
        private string key23;
        private string key24;
        private string errorMessage;

        /// <summary>
        /// Initializes a new instance of the LocalUpgradePopupViewModel.
        /// </summary>
        public LocalUpgradePopupViewModel()
        {
            // If this registry entry holds any value, it is overwritten with the DWORD 2 every
            // time the popup is created.
            string key2Registry = RegistryHelper.ReadInRegistryDataSafe("Win81Upgrade");

            if (!string.IsNullOrEmpty(key2Registry))
            {
                RegistryHelper.WriteDWORDInRegistryDataSafe("Win81Upgrade", 2);
            }   

            this.ValidateKeyCommand = new DelegateCommand<object>(this.ValidateKey, OnCanValidate);
            this.KeyLengthChangeCommand = new DelegateCommand<object>(this.KeyLengthChange, OnKeyChange);
            this.ClosePopupCommand = new DelegateCommand<object>(this.Cancel);

            // Validate stays hidden until the Key1 worker completes. upgHandler is only created
            // inside that worker, and UpgradeSystem dereferences it.
            this.ShowValidate = false;
            System.ComponentModel.BackgroundWorker bgw_GetKey1 = new System.ComponentModel.BackgroundWorker();
            bgw_GetKey1.DoWork += new System.ComponentModel.DoWorkEventHandler(BgwGetKey1DoWork);
            bgw_GetKey1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(BgwGetKey1RunWorkerCompleted);
            // The worker is started from the constructor. RunWorkerCompleted is raised through the
            // synchronization context captured at this point, while DoWork runs on a pool thread.
            bgw_GetKey1.RunWorkerAsync();
            CommandBinding commandBindingPaste = new CommandBinding(ApplicationCommands.Paste, PasteExecuted, OnPasteExecuted);
            CommandManager.RegisterClassCommandBinding(typeof(UpgradeMainViewModel), commandBindingPaste);
            CommandBindings.Add(commandBindingPaste);
            ErrorMessage = string.Empty;
        }

        #region <propriety>

        /// <summary>
        /// Gets the Validate Key command.
        /// </summary>
        public ICommand ValidateKeyCommand { get; set; }

        /// <summary>
        /// Gets the Key Length Change command.
        /// </summary>
        public ICommand KeyLengthChangeCommand { get; set; }

        /// <summary>
        /// Gets the Close Popup command.
        /// </summary>
        public ICommand ClosePopupCommand { get; private set; }

        /// <summary>
        /// Gets or sets th PasteKey Command
        /// </summary>
        public ICommand PasteKeyCommand { get; set; }

        /// <summary>
        /// Gets/sets the UpgradeHandler
        /// </summary>
        public UpgradeHandler upgHandler { get; set; }

        /// <summary>
        /// Gets the value of command binding
        /// </summary>
        public CommandBindingCollection CommandBindings
        {
            get { return this.commandBindings; }
        }


        /// <summary>
        /// Gets or sets the value of the ShowValidate
        /// </summary>
        public bool ShowValidate
        {
            get { return this.showValidate; }
            set
            {
                showValidate = value;
                OnPropertyChanged("ShowValidate");
            }
        }

        /// <summary>
        /// Gets or sets the value of the Key1.
        /// </summary>
        public string Key1
        {
            get { return this.key1; }
            set
            {
                key1 = value;
                OnPropertyChanged("Key1");
            }
        }

        /// <summary>
        /// Gets or sets the value of the Key2 key first section.
        /// </summary>
        public string Key2_1
        {
            get { return this.key2Section1; }
            set
            {
                key2Section1 = value;
                OnPropertyChanged("Key2_1");
            }
        }

        /// <summary>
        /// Gets or sets the value of the Key2 key section 2.
        /// </summary>
        public string Key2_2
        {
            get { return this.key22; }
            set
            {
                key22 = value;
                OnPropertyChanged("Key2_2");
            }
        }

        /// <summary>
        /// Gets or sets the value of the Key2 key section 3.
        /// </summary>
        public string Key2_3
        {
            get { return this.key23; }
            set
            {
                key23 = value;
                OnPropertyChanged("Key2_3");
            }
        }

        /// <summary>
        /// Gets or sets the value of the Key2 key section 4.
        /// </summary>
        public string Key2_4
        {
            get { return this.key24; }
            set
            {
                key24 = value;
                OnPropertyChanged("Key2_4");
            }
        }

        /// <summary>
        /// Gets or sets the value of the error message.
        /// </summary>
        public string ErrorMessage
        {
            get { return this.errorMessage; }
            set
            {
                this.errorMessage = value;
                OnPropertyChanged("ErrorMessage");
            }
        }

        #endregion

        #region <method>
        /// <summary>
        /// Allows the paste command to execute
        /// </summary>
        /// <param name="sender">
        /// The object from wich is performed the action
        /// </param>
        /// <param name="e">
        /// The event args
        /// </param>
        private static void OnPasteExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            // Paste is always allowed; PasteExecuted decides what, if anything, is inserted.
            e.CanExecute = true;
        }

        /// <summary>
        /// A delegate used to verify of the user can validates.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        /// <returns>
        /// True
        /// </returns>
        private static bool OnCanValidate(object o)
        {
            return true;
        }

        /// <summary>
        /// A delegate used to verify the key length.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        /// <returns>
        /// True
        /// </returns>
        private static bool OnKeyChange(object o)
        {
            return true;
        }

        /// <summary>
        /// Finds the visual children
        /// </summary>
        /// <typeparam name="T">
        /// the given type
        /// </typeparam>
        /// <param name="depObj">
        /// the dependency object
        /// </param>
        /// <returns>
        /// Enumerable items
        /// </returns>
        private IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            // Depth-first walk: each matching child is yielded before its own descendants. A null
            // root yields nothing.
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        private void PasteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                TextBox textBox = sender as TextBox;
                if (textBox != null)
                {
                    // GetText returns an empty string when the clipboard holds no text, so the
                    // trimmed value is tested for emptiness rather than null.
                    string clipboard = Clipboard.GetText();
                    clipboard = clipboard.Trim();

                    if (!string.IsNullOrEmpty(clipboard))
                    {

                        // A 5-character paste goes into the focused box alone. This length is
                        // checked after trimming but before dashes and spaces are removed.
                        if (clipboard.Length == 5)
                        {
                            textBox.Text = clipboard;
                        }
                        else
                        {
                            // Convert the clipboard into several chunks
                            clipboard = clipboard.Replace("-", string.Empty);
                            clipboard = clipboard.Replace(" ", string.Empty);

                            // The chunk size comes from the box's MaxLength. For example,
                            // "ABCDE-FGHIJ-KLMNO-PQRST" becomes 20 characters, and 20 / 5 gives 4
                            // chunks. Characters beyond a whole multiple are dropped: 24
                            // characters still give 4 chunks, and the last 4 are ignored. A
                            // MaxLength of 0 makes the division throw, and the catch below
                            // swallows it.
                            int chunkSize = textBox.MaxLength;
                            var chunks = Enumerable.Range(0, clipboard.Length / chunkSize)
                                                    .Select(i => clipboard.Substring(i * chunkSize, chunkSize));

                            // If there is indeed several chunks that can be used
                            if (chunks.Any() && chunks.Count() == 4)
                            {
                                // We split the key : 4 textbox with max 5 character
                                int i = 0;
                                // Fills every TextBox under the pasted box's parent in visual
                                // order. A fifth box would make ElementAt throw, leaving the first
                                // four filled. Each box takes focus in turn, so the last one ends
                                // up focused with the caret at its end.
                                foreach (TextBox textField in FindVisualChildren<TextBox>(textBox.Parent))
                                {
                                    textField.Text = chunks.ElementAt(i);
                                    textField.Focus();
                                    textField.SelectionStart = textField.MaxLength;
                                    i++;
                                }
                            }
                        }
                    }
                    
                }
            }
            catch
            {
            }

            // Marked handled even when nothing was inserted or an exception occurred, so the
            // default paste never runs for these boxes.
            e.Handled = true;
        }

        /// <summary>
        /// Method executing the BackgroundWorker
        /// </summary>
        /// <param name="sender">
        /// The sender
        /// </param>
        /// <param name="e">
        /// The DoWorkEventArgs
        /// </param>
        private void BgwGetKey1DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread. Key1 may therefore be set from GetKey1Handler off the UI
            // thread.
            this.upgHandler = new UpgradeHandler();
            this.upgHandler.GetKey1Handler = new UpgradeHandler.GetKey1Event(GetKey1Handler);
            this.upgHandler.GetKey1();
        }

        /// <summary>
        /// Shows the validate button
        /// </summary>
        /// <param name="sender">
        /// The sender
        /// </param>
        /// <param name="e">
        /// The RunWorkerCompletedEventArgs
        /// </param>        
        private void BgwGetKey1RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.ShowValidate = true;
        }

        /// <summary>
        /// Gets the value of the Key1
        /// </summary>
        /// <param name="newkey1">
        /// value of the Key1
        /// </param>
        private void GetKey1Handler(string newkey1)
        {
            this.Key1 = newkey1;
        }

        /// <summary>
        /// Validates the key and upgrades TORRIRIO360
        /// </summary>
        /// <param name="o">
        /// the click parameter
        /// </param>
        private void ValidateKey(object o)
        {
            UILoger.Log("Before UpgradeHandler UpgradeComputer", LogLevelEnum.DEBUG);
            string Key2 = string.Empty;

            // All four sections must be non-null and non-blank. Otherwise Key2 stays empty and
            // UpgradeSystem reports failure. For example, " ab12c", "DEF34", "GHI56", "JKL78"
            // gives "AB12C-DEF34-GHI56-JKL78".
            if((this.Key2_4 != null) && (this.Key2_3 != null) && (this.Key2_2 != null) && (this.Key2_1 != null)  && (!string.IsNullOrEmpty(this.Key2_1.Trim())) && (!string.IsNullOrEmpty(this.Key2_2.Trim())) && (!string.IsNullOrEmpty(this.Key2_3.Trim())) && (!string.IsNullOrEmpty(this.Key2_4.Trim())))
            {  
                Key2 = this.Key2_1.Trim().ToUpper() + "-" + this.Key2_2.Trim().ToUpper() + "-" + this.Key2_3.Trim().ToUpper() + "-" + this.Key2_4.Trim().ToUpper();
            }

            UpgradeSystem(Key2);
        }

        private void UpgradeSystem(string Key2)
        {
            ErrorMessage = string.Empty;

            if (!string.IsNullOrEmpty(Key2))
            {
                // Success needs both a Success code from UpgradeComputer and IsSystemUpgraded. Any
                // other outcome falls through to the error message.
                if (this.upgHandler.UpgradeComputer(Key2) == ErrorCode.Success)
                {
                    if (UpgradeHandler.IsSystemUpgraded())
                    {
                        // Failures while writing the upgrade info or the key are only logged. The
                        // upgrade still counts as done, and the dashboard and pulse updates below
                        // still run.
                        try
                        {
                            STUICore.Upgrade.UpgradeManagement.CreateUpgradeInfo();

                            // The key is copied character by character into a SecureString for the
                            // registry write.
                            SecureString secureStr = new SecureString();
                            foreach (char car in Key2)
                            {
                                secureStr.AppendChar(car);
                            }
                            RegistryHelper.WriteSecureInRegistryDataSafe("key2", secureStr);
                        }
                        catch (Exception er)
                        {
                            STUICore.Logging.UILoger.Log(string.Format(CultureInfo.InvariantCulture, "An error occurred : {0}", er.Message), LogLevelEnum.ERROR);
                        } 

                        #region Update Machine Info :The Dash Board Info Gets Updated
                        // If no dashboard info is returned, the dashboard timestamp is not
                        // updated.
                        DashBoardInfo dbinfo = DashBoardInfoHandler.GetDashBoardInfo();
                        if (dbinfo != null)
                        {
                            dbinfo.Upgrade = DateTime.Now;
                            DashBoardInfoHandler.SaveDashBoardInfo(dbinfo);
                        }
                        #endregion
                        
                        #region Update the Pulse Info
                        PulseXmlManager.GetInstance().PulseInfo.Upgrade = DateTime.Now;
                        PulseXmlManager.GetInstance().SavePulseInfo();
                        #endregion

                        // The pipe message is sent through the UI dispatcher. Invoke blocks this
                        // method until it has been sent.
                        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                            delegate() { STUICore.Pipe.PipeClient.sendMsg(WCFComm.ToasterMessageEnum.FIRST_UPGRADE.ToString());    })
                           );


                        // The popup is closed before the confirmation box. The box offers only OK,
                        // so GoToNewPage follows whenever it is dismissed.
                        this.OnRequestClose(null);
                        ViewModelFactory.ShowMessageBox(GenericTranslateManager.GetInstance().getValueByKey("IDS_END_009"), STUIMvvmCommon.Service.MessageBoxButton.OK, new DialogCallbackDelegate(this.GoToNewPage));
                        return;
                    }
                }
            }

            // Reached on every failure. The extra warning marks the case where the key was
            // incomplete.
            if (string.IsNullOrEmpty(Key2))
            {
                UILoger.Log("key is empty Upgrade failed", LogLevelEnum.WARNING);
            }

            ErrorMessage = GenericTranslateManager.GetInstance().getValueByKey("IDS_ERR_026");
            UILoger.Log("Upgrade failed", LogLevelEnum.WARNING);
        }

        private bool GoToNewPage(STUIMvvmCommon.Service.MessageBoxResult messageBoxResult)
        {
            BackupMainView view = new BackupMainView();
            ViewBase.ChangeMainView(view, false);
            view.VM = new BackupMainViewModel();
            return true;
        }

        /// <summary>
        /// Handles a key length change
        /// </summary>
        /// <param name="o">
        /// the click parameter
        /// </param>
        private void KeyLengthChange(object o)
        {
        }

        /// <summary>
        /// Cancel the current popup window.
        /// </summary>
        /// <param name="obj">
        ///The obj.
        ///</param>
        private void Cancel(object obj)
        {
            this.OnRequestClose(obj);
        }

        #endregion //method
    }
}
