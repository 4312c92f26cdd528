/*
 * Drives the upgrade screen. A background worker loads the machine's first key into Key1, and a
 * network checker on the thread pool turns CanUpgradeOnline on or off. ClickUrl builds a purchase
 * URL from an app-settings template and opens it in a web popup. A 500 ms DispatcherTimer then
 * polls the loaded page for tagged markers and applies any key it finds through UpgradeSystem. The
 * polling tick, the popup's Closing handler and UpgradeSystem share the timer and the flags
 * confirmationPageAlreadyReceived, isOfflinePaymentSelected and isCloudAccountCreated. Key1 has to
 * be loaded before ClickUrl puts it into the URL, and ClearEvent stops the network check and the
 * polling timer.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Threading;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using WCFComm;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Security;
using STUIMvvmCommon.View;
using ViewBase = STUIMvvmCommon.View.ViewBase;
using STUIComponents.Upgrade;
using STUICore.Logging;
using STUICore.MonitorNetwork;
using System.Runtime.ConstrainedExecution;
using WeldeVia.Implementation.Backup.CloudBackup.UserAccount;
using STUICore.Core;
using STUICore.Upgrade;
using STUICore.DashBoard;
using STUICore.Pulse;
using STUICore.Pipe;
using STUICore.Backup;
using STUICore.Backup.Cloud;
using WeldeVia.ScreenSettings;
using STUIViews;
using STUIViews.Backup;
using WeldeVia.Implementation.Backup;
using WeldeVia.Implementation.Backup.CloudBackup;
using System.Windows.Controls.Primitives;
using STUIViews.Manage;
using WeldeVia.Implementation.Manage;
using STUIMvvmCommon.ViewModel;
using STUIViews.Backup.CloudBackup.UserAccount;
using WeldeVia.Implementation.CloudPopup;
using TranslateFrmk;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;

namespace WeldeVia.Implementation.Upgrade
{
    /// <summary>
    /// View model whose property setters raise OnPropertyChanged for bindings, while
    /// CanUpgradeOnline is backed by a DependencyProperty, so it relies on ViewModelBase supporting
    /// GetValue and SetValue.
    /// </summary>
    public class UpgradeMainViewModel : ViewModelBase
    {
        /// <summary>
        /// Selects which main view GoToNewPage opens after a successful upgrade; Home is also what
        /// the default branch falls back to.
        /// </summary>
        public enum ViewNeedUpgrade
        {

            FSB = 0,
            Manage,
            LocalCDP,
            Home
        }
        /// <summary>
        /// Markers around the upgrade key inside the popup page's HTML; DispatcherTimerTick
        /// searches for them without regard to case.
        /// </summary>
        private const String Key2TagBegin = "<KEY2>";
        private const String Key2TagEnd = "</KEY2>";  
        private const string CloudBundleOptionTag = "<CloudBundleOption></CloudBundleOption>";  
        /// <summary>
        /// The product id markers are only checked for presence; their content is never extracted,
        /// but both must exist before the internal id and reference number are read.
        /// </summary>
        private const String ProductIdBegin = "<DBRPRODUCTID>";
        private const String ProductIdEnd = "</DBRPRODUCTID>";
        private const String InternalProductIdBegin = "<DBRINTERNALPRODUCTID>";
        private const String InternalProductIdEnd = "</DBRINTERNALPRODUCTID>";
        private const String ReferenceNumberBegin = "<CLEVERBRIDGE-REFERENCENUMBER>";
        private const String ReferenceNumberEnd = "</CLEVERBRIDGE-REFERENCENUMBER>";
        /// <summary>
        /// Script text injected into the page head so window.onerror returns true and script error
        /// dialogs are suppressed in the embedded browser.
        /// </summary>
        private const string DisableScriptError = "function noError() {return true;} window.onerror = noError;";





        /// <summary>
        /// Created once in the constructor and reused for every popup; its FrameContent is read by
        /// DispatcherTimerTick as the WebBrowser hosting the page.
        /// </summary>
        private readonly CleverbridgePopupViewModel cleverVm;
        private bool showValidate;
        private bool isFromUpgradeTile = false;
        private ViewModelBase nextSvm;
        /// <summary>
        /// Network checker whose NetworkUpdated event feeds CanUpgradeOnline; CloseEvent stops it
        /// and sets it to null.
        /// </summary>
        private CheckNetworkStatus cns;
        private bool canUpgradeOnline = false;
        private CleverbridgePopup popup;
        private string refId;
        
        public UpgradeMainViewModel()
        {
            
                //---- Extra Step added for Win81 upgrade 
                //---- To identify whether Win8->Win81 upgrade happened
                string value = RegistryHelper.ReadInRegistryDataSafe("Win81Upgrade");
                // The registry value is overwritten with the DWORD 2 only when it already holds
                // text; a missing or empty value is left untouched.
                if (!string.IsNullOrEmpty(value))
                {
                    RegistryHelper.WriteDWORDInRegistryDataSafe("Win81Upgrade", 2);
                }

              

            // Created before the work item is queued; BgWorkerDoWork also creates one if the field
            // is null by the time it runs.
            cns = new CheckNetworkStatus { Caller = "UpgradeMainViewModel" };
            // The network check is subscribed and started on a thread-pool thread so the
            // constructor does not block on it.
            ThreadPool.QueueUserWorkItem(BgWorkerDoWork);
            // A null or empty setting disables offline-payment detection in DispatcherTimerTick,
            // because the flag is only searched for when non-empty.
            offlinePaymentFlag = ConfigurationManager.AppSettings["OfflinePaymentFlag"];
            this.OpenBackCommand = new DelegateCommand<object>(OpenBack, OnCanOpenBack);
            this.ValidateKeyCommand = new DelegateCommand<object>(this.ValidateKey, OnCanValidate);
            this.ClickUpgradeHelpCommand = new DelegateCommand<object>(this.OpenUpgradeHelp, OnCanOpenUpgradeHelp);
            this.LocalUpgradeCommand = new DelegateCommand<object>(this.OpenLocalUpgradePopup, OnCanOpenLocalUpgradePopup);
            cleverVm = new CleverbridgePopupViewModel(this.GetType());
                   
        
            // IsCloudAccountActive becomes true only when the context initialises and holds a
            // non-empty "OLMachineID"; if the key is absent the property keeps its default false
            // and no change is raised.
            if (STUICore.Backup.Cloud.CloudProfileManagement.InitContext())
            {
                string multiProduct;

                if (STCommonData.Context.WorkContext.Instance.ContextSettings.TryGetValue("OLMachineID", out multiProduct))
                {
                    if (!string.IsNullOrEmpty(multiProduct))
                    {
                        IsCloudAccountActive = true;
                    }
                    else
                    {
                        IsCloudAccountActive = false;
                    }
                }
            }
            else
            {
                IsCloudAccountActive = false;
                UILoger.Log("Init Context Error ", LogLevelEnum.WARN);
            }
            this.UpgradeCleverbridgeCommand = new DelegateCommand<object>(this.ClickUrl, OnCanUpgradeCleverbridge);

            this.OpenFreeCloudCommand = new DelegateCommand<object>(this.OpenFreeCloud);

            this.ShowValidate = false;

            // Key1 is fetched off the calling thread; the completed handler then sets ShowValidate
            // to true and checks free-cloud availability with the loaded key.
            BackgroundWorker get_key1_worker = new BackgroundWorker();
            get_key1_worker.DoWork += BgwGetKey1DoWork;
            get_key1_worker.RunWorkerCompleted += BgwGetKey1RunWorkerCompleted;
            get_key1_worker.RunWorkerAsync();

            IsFromUpgradeTile = false;
           


            // The paste binding is registered for the class and also added to the instance's
            // CommandBindings, so a view that exposes this collection routes Paste to
            // PasteExecuted.
            CommandBinding cb_paste = new CommandBinding(ApplicationCommands.Paste, PasteExecuted, OnPasteExecuted);
            CommandManager.RegisterClassCommandBinding(typeof(UpgradeMainViewModel), cb_paste);            


            // Online upgrade stays disabled until the first network update reports availability
            // through CnsNetworkUpdated.
            this.CanUpgradeOnline = false;
             CommandBindings.Add(cb_paste);
        }
        /// <summary>
        /// Registered without metadata, so its default is false, the default of bool.
        /// </summary>
        private static readonly DependencyProperty CanUpgradeOnlineProperty = DependencyProperty.Register("CanUpgradeOnline", typeof
        (bool), typeof(UpgradeMainViewModel));

        public ICommand OpenBackCommand { get; set; }
        public ICommand ValidateKeyCommand { get; set; }
        public ICommand ClickUpgradeHelpCommand { get; set; }
        public ICommand LocalUpgradeCommand { get; set; }
        public ICommand KeyLengthChangeCommand { get; set; }
        public ICommand UpgradeCleverbridgeCommand { get; set; }
        public ICommand PasteKeyCommand { get; set; }

        public ICommand OpenFreeCloudCommand { get; set; }

        
        /// <summary>
        /// Assigned in BgwGetKey1DoWork; UpgradeSystem calls UpgradeComputer on it, so it must have
        /// been set by then.
        /// </summary>
        public UpgradeHandler upgHandler { get; set; }

        /// <summary>
        /// When true, ClickUrl formats the "discounturl" template with three values instead of the
        /// seven-value "upgradeUrl" template.
        /// </summary>
        public bool IsDiscountUpgrade { get; set; }

        public bool CanUpgradeOnline
        {
            get
            {
                return (bool) GetValue(CanUpgradeOnlineProperty);
            }
            set
            {
                SetValue(CanUpgradeOnlineProperty, value);
            }
        }

        /// <summary>
        /// Instance copy of the bindings exposed to the view; the constructor adds the paste
        /// binding here.
        /// </summary>
        private readonly CommandBindingCollection commandBindings = new CommandBindingCollection();
        public CommandBindingCollection CommandBindings
        {
            get { return commandBindings; }
        }

        public bool ShowValidate
        {
            get
            {
                return this.showValidate;
            }
            set
            {
                this.showValidate = value;
                this.OnPropertyChanged("ShowValidate");
            }
        }

        public bool IsFromUpgradeTile
        {
            get
            {
                return this.isFromUpgradeTile;
            }
            set
            {
                this.isFromUpgradeTile = value;
                this.OnPropertyChanged("IsFromUpgradeTile");
            }
        }

        public ViewModelBase NextSVM
        {
            get
            {
                return this.nextSvm;
            }
            set
            {
                this.nextSvm = value;
                this.OnPropertyChanged("NextSVM");
            }
        }

        /// <summary>
        /// Auto-property with no initialiser, so it starts as FSB, the enum member with value 0.
        /// </summary>
        public ViewNeedUpgrade NextView
        {
            get;
            set;
        }

        private string key1;
        public string Key1
        {
            get
            {
                return this.key1;
            }
            set
            {
                this.key1 = value;
                this.OnPropertyChanged("Key1");
            }
        }
        /// <summary>
        /// Re-queried on every read instead of cached, so it reflects an upgrade applied after the
        /// view model was built.
        /// </summary>
        public bool IsLocalPremium
        {
            get { return UpgradeHandler.IsSystemUpgraded(); }
        }

        private bool isCloudAccountActive;
        public bool IsCloudAccountActive
        {
            get
            {
                return isCloudAccountActive;
            }
            set
            {
                isCloudAccountActive = value;
                OnPropertyChanged("IsCloudAccountActive");
            }
        }

        private bool isFreeCloudAvailable;
        public bool IsFreeCloudAvailable
        {
            get
            {
                return isFreeCloudAvailable;
            }
            set
            {
                isFreeCloudAvailable = value;
                OnPropertyChanged("IsFreeCloudAvailable");
            }
        }

        /// <summary>
        /// Unsubscribes on the calling thread, then CloseEvent stops the check and the polling
        /// timer on a thread-pool thread.
        /// </summary>
        public override void ClearEvent()
        {
            if (cns != null)
            {
                cns.NetworkUpdated -= CnsNetworkUpdated;

            }
            ThreadPool.QueueUserWorkItem(CloseEvent);
        }
        /// <summary>
        /// Replaces the main view with a new Home page and a fresh HomeViewModel.
        /// </summary>
        private static void OpenBack(object o)
        {
            var page = new Home();
            page.VM = new HomeViewModel();
            ViewBase.ChangeMainView(page, true);
        }

        /// <summary>
        /// CanExecute handler for the paste binding: pasting is always allowed.
        /// </summary>
        private static void OnPasteExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// These can-execute handlers all return true, so the commands built with them are always
        /// enabled.
        /// </summary>
        private static bool OnCanOpenBack(object o)
        {
            return true;
        }

        private static bool OnCanValidate(object o)
        {
            return true;
        }

        private static bool OnCanUpgradeCleverbridge(object o)
        {
            return true;
        }
        private static bool OnCanOpenUpgradeHelp(object o)
        {
            return true;
        }

        private static bool OnCanOpenLocalUpgradePopup(object o)
        {
            return true;
        }
        private static bool OnKeyChange(object o)
        {
            return true;
        }
        /// <summary>
        /// Runs on a thread-pool thread; subscribing before StartNetworkCheck ensures the first
        /// update reaches CnsNetworkUpdated.
        /// </summary>
        private void BgWorkerDoWork(object state)
        {
            if (cns == null)
            {
                cns = new CheckNetworkStatus { Caller = "UpgradeMainViewModel" };
            }
            cns.NetworkUpdated += CnsNetworkUpdated;
            
            cns.StartNetworkCheck();
        }


        /// <summary>
        /// The event can arrive off the UI thread, so the DependencyProperty is set through the
        /// application dispatcher, and cns is read when the delegate runs.
        /// </summary>
        private void CnsNetworkUpdated()
        {


            Application.Current.Dispatcher.BeginInvoke((Action)delegate
            {

                CanUpgradeOnline = cns.OnlineNetWorkIsAvaible;

            }, DispatcherPriority.Render);

        }

        /// <summary>
        /// Depth-first, pre-order walk: each matching child is yielded before its own descendants.
        /// Example: a panel holding TextBoxes A and B yields A, then any TextBoxes inside A, then
        /// B.
        /// </summary>
        private IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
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


        /// <summary>
        /// Spreads a pasted key over the sibling TextBoxes. Example: with MaxLength 5,
        /// "ABCDE-FGHIJ-KLMNO-PQRST" loses its dashes to give 20 characters, which split into four
        /// groups written to the TextBoxes found under the sender's parent in visual order.
        /// </summary>
        private void PasteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var tb = sender as TextBox;

                if (tb != null)
                {
                    string clipboardData = Clipboard.GetText();
                    clipboardData = clipboardData.Trim();
                    if (!string.IsNullOrEmpty(clipboardData))
                    {
                        // A trimmed five-character clipboard text is written straight into the
                        // sender box without splitting.
                        if (clipboardData.Length == 5)
                        {
                            tb.Text = clipboardData;
                        }
                        else
                        {
                            clipboardData = clipboardData.Replace("-", string.Empty);
                            clipboardData = clipboardData.Replace(" ", string.Empty);
                            // The sender's MaxLength sets the chunk size, so every box is assumed
                            // to have the same length.
                            int chunkSize = tb.MaxLength;

                            // Integer division drops a trailing partial chunk: 22 characters at
                            // size 5 give 4 groups, and the last 2 characters are ignored.
                            var groups = Enumerable.Range(0, clipboardData.Length / chunkSize)
                             .Select(i => clipboardData.Substring(i * chunkSize, chunkSize));

                            if (groups != null && groups.Any())
                            {
                                // Only an exact four-group split is distributed; any other count
                                // leaves the boxes unchanged.
                                if (groups.Count() == 4)
                                {
                                    int i = 0;
                                    foreach (TextBox t in FindVisualChildren<TextBox>(tb.Parent))
                                    {
                                        t.Text = groups.ElementAt(i);
                                        t.Focus();
                                        t.SelectionStart = t.MaxLength;
                                        i++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            // Handled is set even after an exception is swallowed, so the TextBox's default paste
            // never runs.
            e.Handled = true;
        }

        /// <summary>
        /// Stops and releases the network checker, and stops the polling timer if it is running.
        /// </summary>
        private void CloseEvent(object state)
        {
            if (cns != null)
            {
                cns.StopNetworkCheck();
                cns.NetworkUpdated -= CnsNetworkUpdated;
                cns = null;
            }

            if (dispatcherTimer != null)
            {
                if (dispatcherTimer.IsEnabled)
                {
                    dispatcherTimer.Stop();
                }
            }
        }

        /// <summary>
        /// Builds the purchase URL and opens it in the popup; a usable service tag must exist
        /// first.
        /// </summary>
        private void ClickUrl(object o)
        {
            ComputerDataCollector computerDataCollector = new ComputerDataCollector();
            string ServiceTag = computerDataCollector.GetServiceTag();

            // A blank tag, or one that trims to exactly "N/A", shows the IDS_DS_021 message and no
            // popup is opened.
            if (string.IsNullOrWhiteSpace(ServiceTag) || string.Compare(ServiceTag.Trim(), "N/A", StringComparison.Ordinal) == 0)
            {
                ViewModelFactory.ShowMessageBox.Invoke(GenericTranslateManager.GetInstance().getValueByKey("IDS_DS_021"), MessageBoxButton.OK, null);
                return;
            }

            string originflag = "dell";
            // The origin flag is one of two literal values, chosen by whether the "alienRespawn"
            // setting equals "1".
            if (ConfigurationManager.AppSettings["alienRespawn"] == "1")
            {
                originflag = "cyberel";
            }

            // Both flags go into the URL as "1" or "0".
            string pcisPremium = (UpgradeHandler.IsSystemUpgraded()) ? "1" : "0";
            string loggedIn = IsCloudAccountActive ? "1" : "0";

            String url = string.Empty;
            // Discount template placeholders are {0} Key1, {1} service tag and {2} version; the
            // regular template takes {0} Key1, {1} tag, {2} base language, {3} version, {4} origin
            // flag, {5} premium flag and {6} logged-in flag.
            if (IsDiscountUpgrade)
            {
                url =
                   String.Format(System.Configuration.ConfigurationManager.AppSettings["discounturl"], Key1,
                                 ServiceTag, STUICore.Core.Helper.GetVersion());
              

            }
            else
            {
                url =
                    String.Format(System.Configuration.ConfigurationManager.AppSettings["upgradeUrl"], Key1,
                                  ServiceTag, GenericTranslateManager.GetInstance().BaseLanguage, STUICore.Core.Helper.GetVersion(), originflag, pcisPremium, loggedIn);
            }

            ShowPopup(url);
               
           
        }

        private void OpenFreeCloud(object o)
        {
            WeldeVia.Implementation.CloudPopup.AccountOfferPopup.DisplayFreeCloudPopup(Key1, false);
        }

        /// <summary>
        /// Opens the popup on the given URL and arms polling of its page, which starts only after a
        /// 10-second delay.
        /// </summary>
        private void ShowPopup(string url)
        {
            
            UILoger.Log("ShowPopup : " + url);
            if (popup == null)
            {
                if (dispatcherTimer != null)
                {
                    dispatcherTimer.Stop();
                    dispatcherTimer = null;
                }
                // A new 500 ms polling timer replaces any previous one but is not started here;
                // test_Tick starts it.
                dispatcherTimer = new DispatcherTimer();
                dispatcherTimer.Tick += DispatcherTimerTick;
                dispatcherTimer.Interval = TimeSpan.FromMilliseconds(500);
                

                // The per-purchase flags are reset so results from an earlier popup do not carry
                // over.
                isCloudAccountCreated = false;
                isLocalUpgraded = false;
                popup = new CleverbridgePopup();
                // On close, polling stops; the registry flag is written if the confirmation page
                // was seen or offline payment was picked, and offline payment also shows
                // IDS_MNGE_059.
                popup.Closing += delegate
                {
                    if (dispatcherTimer != null)
                    {
                        dispatcherTimer.Stop();
                        
                    }

                    if (confirmationPageAlreadyReceived || isOfflinePaymentSelected)
                    {
                        RegistryHelper.WriteInRegistryDataSafe("FinalizeCloudAccount", "True");

                    }

                    if (isOfflinePaymentSelected)
                    {
                        ViewModelFactory.ShowMessageBox.Invoke(
                            GenericTranslateManager.Instance.getValueByKey("IDS_MNGE_059"),
                            MessageBoxButton.OK, null);
                        
                    }
               
                };
               

                try
                {
                    // FrameContent is cleared so DispatcherTimerTick finds no browser until the
                    // new page's content is set.
                    cleverVm.FrameContent = null;
                    cleverVm.FrameSource = new Uri(url);

                    popup.VM = cleverVm;
                    // The preferred size becomes both the initial and the minimum size, so the
                    // window cannot shrink below it.
                    Size size=ScreenSettingsHandler.GetPreferedSize(popup);
                   
                    popup.Height = size.Height;
                    popup.Width = size.Width;

                    popup.MinHeight = size.Height;
                    popup.MinWidth = size.Width;

                    popup.Owner = Application.Current.MainWindow;

                    popup.ShowInTaskbar = false;
                    popup.ShowActivated = true;
                    popup.Topmost = true;

                    popup.Show();
                }
                catch (Exception ex)
                {
                    UILoger.Log(ex.Message, LogLevelEnum.ERROR);
                    // If setup or Show throws, the error is logged and the window is closed.
                    popup.Close();
                }
                // The field is cleared after the popup is shown or fails, so the next call takes
                // the creation branch again.
                popup = null;
                // One-shot delay timer: after 10000 ms its tick starts the 500 ms polling timer.
                test = new DispatcherTimer();
                test.Tick += test_Tick;
                test.Interval = TimeSpan.FromMilliseconds(10000);
                test.Start();
            }
            else
            {
                UILoger.Log("upgrade popup already open", LogLevelEnum.WARN);
            }
        }

        private DispatcherTimer test;
        /// <summary>
        /// Starts polling and stops itself, so it fires only once per ShowPopup call.
        /// </summary>
        void test_Tick(object sender, EventArgs e)
        {
            dispatcherTimer.Start();
            test.Stop();
        }

        /// <summary>
        /// Each tick reads the page HTML, detects offline payment, extracts the key and reference
        /// markers, and hands the key to UpgradeSystem.
        /// </summary>
        private void DispatcherTimerTick(object sender, EventArgs e)
        {
            try
            {

                var url = cleverVm.FrameContent as System.Windows.Controls.WebBrowser;
                // The early returns leave the timer running, so the check is retried on the next
                // tick until the page has loaded.
                if (url == null)
                {

                    UILoger.Log("webBrowser is null");
                    return;
                }

                MSHTML.HTMLDocument htmlDocument = url.Document as MSHTML.HTMLDocument;

                if (htmlDocument == null)
                {

                    UILoger.Log("htmlDocument is null");
                    return;
                }
                
                if (htmlDocument.documentElement == null)
                {

                    UILoger.Log("documentElement is null");
                    return;

                }
                
               
                // inject some javascript to disable script errors
                MSHTML.IHTMLScriptElement noScriptError = (MSHTML.IHTMLScriptElement)htmlDocument.createElement("SCRIPT");
                // Both scripts are appended to the first head element returned by the document's
                // "head" tag collection.
                noScriptError.type = "text/javascript";
                noScriptError.text = DisableScriptError;
                // hide the get started button
                MSHTML.IHTMLScriptElement hideVisudl = (MSHTML.IHTMLScriptElement)htmlDocument.createElement("SCRIPT");
                hideVisudl.type = "text/javascript";
                hideVisudl.text = "window.onload = function() { document.getElementById('btnGetStarted').style.visibility='hidden';}";
                // append them to the document head
                ((MSHTML.IHTMLDOMNode)(((MSHTML.IHTMLElementCollection)htmlDocument.all.tags("head")).item(null, 0)))
                    .appendChild((MSHTML.IHTMLDOMNode)noScriptError);

                ((MSHTML.IHTMLDOMNode)(((MSHTML.IHTMLElementCollection)htmlDocument.all.tags("head")).item(null, 0))).appendChild((MSHTML.IHTMLDOMNode)hideVisudl);




                // An empty document body ends this tick, and the page is read again on the next
                // one.
                string htmlDocStr = htmlDocument.documentElement.innerHTML;
                if (string.IsNullOrEmpty(htmlDocStr))
                {
                    return;
                }

                // Once the offline-payment text appears, polling stops for good, and the Closing
                // handler later shows the offline message and writes the registry flag.
                if (!string.IsNullOrEmpty(offlinePaymentFlag) && htmlDocStr.IndexOf(offlinePaymentFlag, StringComparison.Ordinal) != -1)
                {
                    dispatcherTimer.Stop();

                    isOfflinePaymentSelected = true;
                    

                    return;
                }

                Boolean isKeyFound = false;
                Boolean isFinalPage = false;

                // Search for embedded key
                String key = String.Empty;
                // Example: "<KEY2>ABC</KEY2>" gives a start of 0, and the end tag is found at 9
                // after searching from 6, so Substring(6, 9 - 0 - 6) returns "ABC".
                int startTagIndex = htmlDocStr.IndexOf(Key2TagBegin, StringComparison.OrdinalIgnoreCase);

                if (startTagIndex >= 0)
                {
                    int endTagIndex = htmlDocStr.IndexOf(Key2TagEnd, startTagIndex + Key2TagBegin.Length, StringComparison.OrdinalIgnoreCase);
                    // An opening tag without its closing tag ends the tick before any other marker
                    // is examined.
                    if (endTagIndex < 0)
                    {
                        return;
                    }

                    key = htmlDocStr.Substring(startTagIndex + Key2TagBegin.Length, endTagIndex - startTagIndex - Key2TagBegin.Length);

                    UILoger.Log("Key 2 found");

                    isKeyFound = true;
                }

                // Search for product id and reference number

                bool productFound = true;

                // Search for Product Id
                startTagIndex = htmlDocStr.IndexOf(ProductIdBegin, StringComparison.OrdinalIgnoreCase);
                if (startTagIndex < 0)
                {
                    productFound = false;
                }

                int endTagIndex2 = htmlDocStr.IndexOf(ProductIdEnd, startTagIndex + ProductIdBegin.Length, StringComparison.OrdinalIgnoreCase);
                if (endTagIndex2 < 0)
                {
                    productFound = false;
                }

                // Search for internal Product Id
                startTagIndex = htmlDocStr.IndexOf(InternalProductIdBegin, StringComparison.OrdinalIgnoreCase);
                // The internal id is read only when the internal-id markers exist and the product
                // id check passed.
                if (startTagIndex >= 0 && productFound)
                {
                    endTagIndex2 = htmlDocStr.IndexOf(InternalProductIdEnd, startTagIndex + InternalProductIdBegin.Length, StringComparison.OrdinalIgnoreCase);
                    if (endTagIndex2 >= 0)
                    {
                        internalProductId = htmlDocStr.Substring(startTagIndex + InternalProductIdBegin.Length, endTagIndex2 - startTagIndex - InternalProductIdBegin.Length);


                        // Search for reference number
                        startTagIndex = htmlDocStr.IndexOf(ReferenceNumberBegin, StringComparison.OrdinalIgnoreCase);
                        if (startTagIndex >= 0)
                        {
                            endTagIndex2 = htmlDocStr.IndexOf(ReferenceNumberEnd, startTagIndex + ReferenceNumberBegin.Length, StringComparison.OrdinalIgnoreCase);
                            if (endTagIndex2 >= 0)
                            {
                                // A found reference number marks the purchase final: the registry
                                // flag is written and the view switches to cloud backup with the
                                // user-account subview.
                                referenceNumber = htmlDocStr.Substring(startTagIndex + ReferenceNumberBegin.Length, endTagIndex2 - startTagIndex - ReferenceNumberBegin.Length);


                                RegistryHelper.WriteInRegistryDataSafe("FinalizeCloudAccount", "True");

                                isCloudAccountCreated = true;

                                isFinalPage = true;

                                BackupMainView oRMainView = new BackupMainView();
                                oRMainView.VM = new BackupMainViewModel(Backup.Features.Cloud);
                                ViewBase.ChangeMainView(oRMainView, false);

                                CloudBackupUserAccountView view = new CloudBackupUserAccountView();
                                CloudBackupUserAccountViewModel vm = new CloudBackupUserAccountViewModel(view, true);
                                view.VM = vm;
                                ViewBase.ChangeSubView(view, true);
                            }
                        }

                        // When the final page was reached, the key is applied without the success
                        // message, since the account view is already shown.
                        if (isKeyFound)
                        {
                            UpgradeSystem(key, !isFinalPage);
                        }

                        // Handle final button
                        MSHTML.IHTMLElement btnGetStarted = htmlDocument.getElementById("btnGetStarted");
                        // Attaches Dynamic_Click to the page's get-started button so clicking it
                        // closes the popup.
                        MSHTML.IHTMLElement el = btnGetStarted;
                        el.onclick += new System.EventHandler(this.Dynamic_Click);

                        // The flag is set once and later read by the Closing handler to write the
                        // registry flag.
                        if (!confirmationPageAlreadyReceived)
                        {
                            confirmationPageAlreadyReceived = true;
                        }
                    }
                }
                else if (isKeyFound)
                {
                    UpgradeSystem(key, true);
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged; the timer keeps ticking unless an earlier branch stopped
                // it.
                UILoger.Log("Dispatcher error ex: " + ex.Message + " Stack " + ex.StackTrace, LogLevelEnum.ERROR);

            }

        }

        /// <summary>
        /// Marshals to the UI thread and closes the popup if the field still refers to one;
        /// otherwise it only logs.
        /// </summary>
        protected void Dynamic_Click(object sender, EventArgs e)
        {
            UILoger.Log("GetStartedOnClick");
            Application.Current.Dispatcher.BeginInvoke((Action)delegate
            {
                if (popup != null)
                {
                    popup.Close();
                }
                else
                {
                    UILoger.Log("popup is null");
                }
            }, DispatcherPriority.Render);
        }




        /// <summary>
        /// Runs on the worker thread; UpgradeHandler reports the key through GetKey1Handler, which
        /// sets Key1.
        /// </summary>
        private void BgwGetKey1DoWork(object sender, DoWorkEventArgs e)
        {
            upgHandler = new UpgradeHandler();
            upgHandler.GetKey1Handler = GetKey1Handler;
            upgHandler.GetKey1();
        }

        /// <summary>
        /// Runs after GetKey1 returns, so Key1 already holds whatever the handler delivered when
        /// free-cloud availability is checked.
        /// </summary>
        private void BgwGetKey1RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ShowValidate = true;
            IsFreeCloudAvailable = AccountOfferPopup.IsFreeCloudAvailable(Key1);
            UILoger.Log(string.Format("IsFreeCloudAvailable: {0}", IsFreeCloudAvailable));
        }

        private void GetKey1Handler(string newkey1)
        {
            Key1 = newkey1;
        }

        /// <summary>
        /// Only writes a debug log entry; no key is validated here.
        /// </summary>
        private void ValidateKey(object o)
        {

            UILoger.Log("Before UpgradeHandler UpgradeComputer", LogLevelEnum.DEBUG);

        }

        private string referenceNumber;
        private string internalProductId;
        private DispatcherTimer dispatcherTimer;
        /// <summary>
        /// Text whose presence in the page marks the offline-payment step; read once from app
        /// settings in the constructor.
        /// </summary>
        private readonly string  offlinePaymentFlag;
        private bool confirmationPageAlreadyReceived;
        private bool isOfflinePaymentSelected; // are we in the page for offline payment ?
        /// <summary>
        /// Set when the reference number is found, and used by UpgradeSystem to suppress its
        /// messages for a cloud purchase.
        /// </summary>
        private bool isCloudAccountCreated;
        private bool isLocalUpgraded;
        private void OpenUpgradeHelp(object o)
        {
            string culture = GenericTranslateManager.Instance.BaseLanguage;
            string final = RegistryHelper.ReadInRegistryDataSafe("InstallPath") + "\\locale\\Help\\" + culture.ToLower() + "\\upgrade\\index.htm";
            if (File.Exists(final))
            {
                Process.Start(new ProcessStartInfo(final));
            }
            else
            {
                UILoger.Log("HELP : File not found : " + final, LogLevelEnum.WARN);
            }
        }

        /// <summary>
        /// Shows the local upgrade popup modally, owned by the main window, so this call blocks
        /// until it closes.
        /// </summary>
        private void OpenLocalUpgradePopup(object o)
        {
            var view = new STUIViews.Upgrade.LocalUpgradePopup();
            view.VM = new LocalUpgradePopupViewModel();
            view.Owner = Application.Current.MainWindow;
            view.ShowInTaskbar = false;
            view.ShowDialog();
        }

        /// <summary>
        /// Success needs all three of a non-empty key, ErrorCode.Success from UpgradeComputer and
        /// IsSystemUpgraded reporting true afterwards.
        /// </summary>
        private void UpgradeSystem(String key2, Boolean showMessage = true)
        {
            
            // Polling stops first so later ticks do not apply the same key again.
            if (dispatcherTimer != null)
            {
                if (dispatcherTimer.IsEnabled)
                {
                    dispatcherTimer.Stop();
                }
            }
            if ((!string.IsNullOrEmpty(key2)) && upgHandler.UpgradeComputer(key2) == ErrorCode.Success)
            {
                if (!UpgradeHandler.IsSystemUpgraded())
                {
                    UILoger.Log("Upgrade failed", LogLevelEnum.WARN);
                    // The failure message is skipped when a cloud account was created in this
                    // popup.
                    if (!isCloudAccountCreated)
                    {
                        ViewModelFactory.ShowMessageBox.Invoke(
                            GenericTranslateManager.Instance.getValueByKey("IDS_ERR_026"),
                            MessageBoxButton.OK, null);
                    }
                }
                else
                {

                    try
                    {

                        // Errors while recording upgrade info or storing the key are logged and do
                        // not stop the timestamps and toast below.
                        UpgradeManagement.CreateUpgradeInfo();

                        // The key is copied one character at a time into a SecureString before
                        // being written to the registry.
                        SecureString secureKey2 = new SecureString();
                        foreach (char c in key2)
                        {
                            secureKey2.AppendChar(c);
                        }
                        RegistryHelper.WriteSecureInRegistryDataSafe("key2", secureKey2);
                    }
                    catch (Exception ex)
                    {
                        UILoger.Log(string.Format(CultureInfo.InvariantCulture, "An error occurred : {0}", ex.Message), LogLevelEnum.ERROR);
                    }

                    // The dashboard timestamp is saved only when dashboard info can be loaded.
                    var dashBoardInfo = DashBoardInfoHandler.GetDashBoardInfo();

                    if (dashBoardInfo != null)
                    {
                        dashBoardInfo.Upgrade = DateTime.Now;
                        DashBoardInfoHandler.SaveDashBoardInfo(dashBoardInfo);
                    }

                    PulseXmlManager.GetInstance().PulseInfo.Upgrade = DateTime.Now;
                    PulseXmlManager.GetInstance().SavePulseInfo();

                    // Invoke runs synchronously, so the toast message is sent before the method
                    // continues.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        PipeClient.sendMsg(ToasterMessageEnum.UpgradeSucceeded.ToString());
                    }));

                    //if local upgrade succeeded
                    //Go to cloud signup or login
                    if (!isCloudAccountCreated)
                    {
                        // The message's callback, GoToNewPage, runs after the user closes it, and
                        // isLocalUpgraded is set only on this path.
                        if (showMessage)
                        {
                            ViewModelFactory.ShowMessageBox.Invoke(GenericTranslateManager.Instance.getValueByKey("IDS_END_009"),
                            MessageBoxButton.OK, GoToNewPage);
                        isLocalUpgraded = true;
                        }
                    }
                }
            }
            else
            {
                // Failure path for an empty key or a failed UpgradeComputer call: it always shows
                // IDS_ERR_026.
                if (string.IsNullOrEmpty(key2))
                {
                    UILoger.Log("key is empty Upgrade failed", LogLevelEnum.WARN);
                }
                ViewModelFactory.ShowMessageBox.Invoke(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_026"),
                                    MessageBoxButton.OK, null);
                UILoger.Log("Upgrade failed", LogLevelEnum.WARN);
            }
        }

        /// <summary>
        /// Returns true for the three explicit targets and false for the Home fallback; the first
        /// three set the main view before assigning its view model, while Home assigns its view
        /// model first.
        /// </summary>
        private bool GoToNewPage(STUIMvvmCommon.Service.MessageBoxResult messageBoxResult)
        {
            bool returnValue = false;
            switch (NextView)
            {
                case ViewNeedUpgrade.FSB:
                    var fsbView = new BackupMainView();
                    ViewBase.ChangeMainView(fsbView, false);
                    fsbView.VM = new BackupMainViewModel();
                    returnValue = true;
                    break;
                case ViewNeedUpgrade.Manage:
                    var manageView = new ManageMainView();
                    ViewBase.ChangeMainView(manageView, false);
                    manageView.VM = new ManageMainViewModel(Manage.Features.Manage);
                    returnValue = true;
                    break;
                case ViewNeedUpgrade.LocalCDP:
                    var rsView = new BackupMainView();
                    ViewBase.ChangeMainView(rsView, false);
                    rsView.VM = new BackupMainViewModel(Backup.Features.Data);
                    returnValue = true;
                    break;
                default:
                    var viewBase = new Home();
                    viewBase.VM = new HomeViewModel();
                    ViewBase.ChangeMainView(viewBase, true);
                    break;
            }
            return returnValue;
        }
        private void KeyLengthChange(object o)
        {
        }
    }
}
