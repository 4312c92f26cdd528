/*
 * Serves as the main window's view model. Its constructor performs the application's startup work
 * in a fixed order: language setup, the configured destination folder name, the protection index,
 * device detection, OS media, ADR archive counts and dashboard migration. It then wires the menu
 * commands and listens for display changes. Most commands close the settings menu and open a page
 * or a modal window. Closing takes two steps: CloseWindowRequest stops device detection once, and
 * CloseWindow sets AllowWindowClosure before asking to close, while IsWindowClosureAllowed warns
 * when closure is not allowed.
 */
using System;
using System.Windows.Input;
using System.Configuration;
using Microsoft.Win32;
using STUIMvvmCommon.Service;
using STUICore.Backup.DataBackup;
using STUICore.Logging;
using STUIMvvmCommon.ViewModel;
using WeldeVia.Implementation.EULA;
using WeldeVia.ScreenSettings;
using System.Globalization;
using STUICore.Pipe;
using System.Windows;
using STUICore.Core;
using System.Threading;
using System.IO;
using System.Diagnostics;
using STUIMvvmCommon.View;
using WeldeVia.Implementation.Update;
using STUIMvvmCommon.UI;
using WeldeVia;
using WeldeVia.Implementation;
using STUICore.DashBoard;
using STUIViews;
using TranslateFrmk;
using STUICore.Pulse;
using STCommonData;
using STCommonData.Context;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;

namespace WeldeVia
{
    #region ViewModel

    public class MainWindowViewModel : ViewModelBase, IMainWindowViewModel
    {
        #region Properties For Commands

        /// <summary>
        /// Must be set before a display change or UpdateScreenSizeCommand, since the resize handler
        /// dereferences it.
        /// </summary>
        public Window MainWindow { get; set; }

        /// <summary>
        /// Command For Update Option
        /// </summary>
        public ICommand UpdateScreenSizeCommand { get; private set; }
        /// <summary>
        /// Command For Help Option
        /// </summary>
        public ICommand HelpCommand { get; private set; }

        /// <summary>
        /// Command For Settings Option
        /// </summary>
        public ICommand SettingsCommand { get; private set; }

        /// <summary>
        /// Command For About Option
        /// </summary>
        public ICommand OpenAbout { get; private set; }

        /// <summary>
        /// Command For Context Help Option
        /// </summary>
        public ICommand ContextHelpCommand { get; private set; }

        /// <summary>
        /// Command For Close Menu
        /// </summary>
        public ICommand CloseCommand { get; private set; }

        /// <summary>
        /// Command For LostFocus
        /// </summary>
        public ICommand LostFocusCommand { get; private set; }

        /// <summary>
        /// Command For Close Window
        /// </summary>
        public ICommand CloseWindowCommand { get; private set; }

        /// <summary>
        /// Command For Show View Name
        /// </summary>
        public ICommand ShowViewNameCommand { get; private set; }

        /// <summary>
        /// Command For Change UI
        /// </summary>
        public ICommand ChangeUICommand { get; private set; }

        /// <summary>
        /// Command For Open Update Page
        /// </summary>
        public ICommand OpenUpdatePageCommand { get; set; }

        /// <summary>
        /// Opens the activity log page; its can-execute callback always returns true.
        /// </summary>
        public ICommand OpenActivityLogPageCommand { get; private set; }

        /// <summary>
        /// Command For Open Privacy (Eula) Popup
        /// </summary>
        public ICommand OpenPrivacyCommand { get; private set; }
        #endregion

        #region Private Variables
        private readonly Window helpViewerWnd;
        private bool showViewName;
        private bool settingsIsEnable;
        private bool activityLogIsEnable;
        private FlowDirection flowDirection;
        /// <summary>
        /// Set on the first CloseWindowRequest, so closing the help window and stopping device
        /// detection happen at most once per instance.
        /// </summary>
        private bool alreadyClose;
        #endregion

        #region Constructor
        /// <summary>
        /// The dispatcher is captured from Application.Current, so this must be built after the
        /// application object exists; otherwise reading its Dispatcher throws
        /// NullReferenceException.
        /// </summary>
        public MainWindowViewModel()
        {
            // Screen Management
            DefaultMainWindowHeight = CurrentMainWindowHeight = 779d;
            // Each Current size starts equal to its Default: 1350 by 779, with a minimum of 1350
            // by 480. The Default values are not changed after this.
            DefaultMainWindowMinHeight = CurrentMainWindowMinHeight = 480d;
            DefaultMainWindowMinWidth = CurrentMainWindowMinWidth = 1350d;
            DefaultMainWindowWidth = CurrentMainWindowWidth = 1350d;
            // Example: a 1920 by 1080 primary screen gives true; a 1080 by 1920 screen, or a
            // square one, gives false.
            IsLandscapeOrientation = SystemParameters.PrimaryScreenWidth > SystemParameters.PrimaryScreenHeight;

            alreadyClose = false;

            //This instruction allows the activity log icon to be created
            ActivityLogIsEnable = true;

            MuiManagement.SetMuiLanguage();
            // Logs the machine's service tag once at startup; the collector is used for nothing
            // else here.
            ComputerDataCollector tmp = new ComputerDataCollector();
            UILoger.Log("Service Tag: "+tmp.GetServiceTag());

            WorkContext.Instance.ContextSettings["BaseLanguage"] = GenericTranslateManager.Instance.BaseLanguage;
            UILoger.Log(string.Format("Storing BaseLanguage: {0}-{1}", WorkContext.Instance.ContextSettings["BaseLanguage"], GenericTranslateManager.Instance.BaseLanguage));

            // Example: when FfbDestinationFolderIds names a key that the translator returns
            // unchanged and FfbDestinationFolderDefault is set, the default name is used.
            // Otherwise the translated text is used, even when it equals the key. With
            // FfbDestinationFolderIds empty or missing, DestinationFolderName is left as it was.
            string cfgKey = ConfigurationManager.AppSettings["FfbDestinationFolderIds"];
            if (!string.IsNullOrEmpty(cfgKey))
            {
                string trNameFolder = GenericTranslateManager.Instance.getValueByKey(cfgKey);
                if ((trNameFolder == cfgKey) && (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["FfbDestinationFolderDefault"])))
                {
                    ProfileManagement.DestinationFolderName = ConfigurationManager.AppSettings["FfbDestinationFolderDefault"];
                }
                else
                {
                    ProfileManagement.DestinationFolderName = trNameFolder;
                }
            }

            MainDispatcher = Application.Current.Dispatcher;

            // Protection Index
            DsProtectionIndex.Core.ProtectionIndexHelper.InitiliazeItems();
            // The index is recomputed first and its value then copied to the task bar info view,
            // so the task bar starts with the fresh value.
            DsProtectionIndex.ProtectionIndex.GetInstance().UpdateIndex();
            STUIMvvmCommon.TaskBar.TaskBarManagerInfoView.GetInstance().idxProtection = DsProtectionIndex.ProtectionIndex.GetInstance().Index;

            // Device Manager
            SystemEnvironment.GetInstance().StartDeviceDetection();

            //Clear the boolean when the application is started
            ApplicationEnvironment.GetInstance().IsSomeProcessRunning = false;

            //Manage OS Media
            STUICore.RecoveryMedia.OsMedia.OsMediaManagement.OsMediaUpdate();

            //Initialize commands
            OpenUpdatePageCommand = new DelegateCommand<object>(OpenUpdatePage);
            // Only the activity log command gets a can-execute callback; ContextHelpCommand and
            // CloseCommand both just close the settings menu.
            UpdateScreenSizeCommand = new DelegateCommand<object>(UpdateScreenSize);
            HelpCommand = new DelegateCommand<object>(OpenHelp);
            SettingsCommand = new DelegateCommand<object>(OpenSettings);
            LostFocusCommand = new DelegateCommand<object>(LostFocus);
            CloseWindowCommand = new DelegateCommand<object>(CloseWindowRequest);
            OpenAbout = new DelegateCommand<object>(About);
            ContextHelpCommand = new DelegateCommand<object>(CloseMenu);
            CloseCommand = new DelegateCommand<object>(CloseMenu);
            ShowViewNameCommand = new DelegateCommand<object>(ShowName);
            ChangeUICommand = new DelegateCommand<object>(ChangeUi);
            OpenPrivacyCommand = new DelegateCommand<object>(ShowEulaPopup);
            OpenActivityLogPageCommand = new DelegateCommand<object>(OpenActivityLogPage, OnOpenActivityLogPage);

            // Starts with the settings menu closed; OpenSettings toggles it, and CloseMenu and
            // LostFocus close it.
            SettingsIsEnable = false;

            //ADR periodic count
            STUICore.RecoveryMedia.Adr.AdrArchiveCountManagement.InitFile();
            STUICore.RecoveryMedia.Adr.AdrArchiveCountManagement.ScanForAppsDrivers();
            STUICore.RecoveryMedia.Adr.AdrArchiveCountManagement.DeleteHandledDescFolders();

            // FFB In The Past
            DashBoardInfoHandler.InitFile();
            // Created after DashBoardInfoHandler.InitFile, so the dashboard file is set up before
            // MigrateDbrDashboardToPulse runs.
            PulseXmlManager tmpManager = PulseXmlManager.GetInstance();
            tmpManager.MigrateDbrDashboardToPulse();

            ShowViewName = false;

            // Example: a current UI culture such as ar-SA, whose TextInfo is right to left, lays
            // the window out right to left; cultures such as en-US give left to right.
            FlowUIDirection = Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft
                ? FlowDirection.RightToLeft
                : FlowDirection.LeftToRight;

            // Subscribe to Windows screen size related events
            SystemEvents.DisplaySettingsChanged += SystemEventsDisplaySettingsChanged;
        }

        #endregion

        #region View Model Set

        public bool ShowViewName
        {
            get { return showViewName; }
            // Unlike the archive page properties, these setters raise PropertyChanged on every
            // set, even when the value is unchanged.
            set
            {
                showViewName = value;
                OnPropertyChanged("ShowViewName");
            }
        }

        public bool SettingsIsEnable
        {
            get { return settingsIsEnable; }
            set
            {
                settingsIsEnable = value;
                OnPropertyChanged("SettingsIsEnable");
            }
        }

        /// <summary>
        /// DisableSettings and EnableSettings change this flag, not SettingsIsEnable.
        /// </summary>
        public bool ActivityLogIsEnable
        {
            get { return activityLogIsEnable; }
            set
            {
                activityLogIsEnable = value;
                OnPropertyChanged("ActivityLogIsEnable");
            }
        }

        public FlowDirection FlowUIDirection
        {
            get
            {
                return flowDirection;
            }
            set
            {
                flowDirection = value;
                OnPropertyChanged("FlowUIDirection");
            }
        }

        /// <summary>
        /// Reads the configuration on every get. Only the exact text 1 enables it, so values such
        /// as true, a missing key or any exception while reading give false. A line is logged each
        /// time it returns true.
        /// </summary>
        public bool MultiLangIsActivate
        {
            get
            {
                try
                {
                    var enableMultiLang = ConfigurationManager.AppSettings["EnableMultiLang"];
                    bool returnValue = (enableMultiLang == "1");
                    if (returnValue)
                        UILoger.Log("Multi language choose enable", LogLevelEnum.I);
                    return returnValue;
                }
                catch
                {
                    return false;
                }
            }
        }
        #endregion

        #region Screen Size Management
        public double CurrentMainWindowWidth
        {
            get { return currentMainWindowWidth; }
            set
            {
                currentMainWindowWidth = value;
                OnPropertyChanged("CurrentMainWindowWidth");
            }
        }
        public double CurrentMainWindowHeight
        {
            get { return currentMainWindowHeight; }
            set
            {
                currentMainWindowHeight = value;
                OnPropertyChanged("CurrentMainWindowHeight");
            }
        }
        public double CurrentMainWindowMinWidth
        {
            get { return currentMainWindowMinWidth; }
            set
            {
                currentMainWindowMinWidth = value;
                OnPropertyChanged("CurrentMainWindowMinWidth");
            }
        }
        public double CurrentMainWindowMinHeight
        {
            get { return currentMainWindowMinHeight; }
            set
            {
                currentMainWindowMinHeight = value;
                OnPropertyChanged("CurrentMainWindowMinHeight");
            }
        }
        public bool IsDscSize { get; set; }
        private double currentMainWindowWidth;
        private double currentMainWindowHeight;
        private double currentMainWindowMinWidth;
        private double currentMainWindowMinHeight;

        /// <summary>
        /// Set only in the constructor; they keep the startup sizes that the Current values began
        /// with.
        /// </summary>
        public double DefaultMainWindowHeight { get; private set; }
        public double DefaultMainWindowWidth { get; private set; }
        public double DefaultMainWindowMinWidth { get; private set; }
        public double DefaultMainWindowMinHeight { get; private set; }
        public bool IsLandscapeOrientation { get; set; }

        #endregion

        #region Functions
        #region Implementation of IMainWindowsViewModel

        /// <summary>
        /// Static entry point for callers that hold no reference. It finds the current main window
        /// view model through ViewBase and, if it is of this type, calls the instance CloseWindow
        /// with null. A missing or different view model does nothing, and errors are logged, not
        /// rethrown.
        /// </summary>
        public static void CloseWindow()
        {
            try
            {
                var mainWindowViewModel = ViewBase.CurrentMainWindowViewModel as MainWindowViewModel;
                if (mainWindowViewModel != null)
                {
                    mainWindowViewModel.CloseWindow(null);
                }
            }
            catch (Exception error)
            {
                UILoger.Log(string.Format(CultureInfo.InvariantCulture, "Error while closing the window from viewModel: {0}", error.Message), LogLevelEnum.E);
            }
        }

        public void DisableSettings()
        {
            ActivityLogIsEnable = false;
        }

        public void EnableSettings()
        {
            ActivityLogIsEnable = true;
        }

        /// <summary>
        /// Sends the enum member's name as text through the pipe client.
        /// </summary>
        public void SendToasterMessageUiisMinize()
        {
            PipeClient.sendMsg(WCFComm.ToasterMessageEnum.TOASTERMSG_DBRUIISMINIZED.ToString());
        }
        #endregion

        public void CloseMenu(object obj)
        {
            SettingsIsEnable = false;
        }

        /// <summary>
        /// Checking first avoids a PropertyChanged when the menu is already closed, since the
        /// setter raises it on every set.
        /// </summary>
        public void LostFocus(object obj)
        {
            if (SettingsIsEnable)
            {
                SettingsIsEnable = false;
            }
        }

        /// <summary>
        /// The view name is copied to the clipboard only when the display is being turned on and a
        /// help context view exists; turning it off copies nothing.
        /// </summary>
        public void ShowName(object obj)
        {
            if (!ShowViewName && CurrentHelpContext != null && CurrentHelpContext.View != null)
            {
                Clipboard.SetData(DataFormats.Text, CurrentHelpContext.View);
            }

            ShowViewName = !ShowViewName;
        }
        /// <summary>
        /// Does nothing unless the parameter is a CultureInfo. The culture is passed on by LCID,
        /// and the flow direction is then read from the translator's current culture rather than
        /// from the argument.
        /// </summary>
        public void ChangeUi(object obj)
        {
            CultureInfo info = obj as System.Globalization.CultureInfo;
            if (info != null)
            {
                UILoger.Log("=====> Change UI culture", LogLevelEnum.I);
                GenericTranslateManager.GetInstance().SetCurrentCulture(info.LCID);
                FlowUIDirection = GenericTranslateManager.Instance.PUCurrentCulture.TextInfo.IsRightToLeft
                    ? FlowDirection.RightToLeft
                    : FlowDirection.LeftToRight;
            }
        }

        /// <summary>
        /// The RequestClose handler is attached before ShowDialog, which blocks until the window
        /// closes, so the EULA view model can close its own window.
        /// </summary>
        public void ShowEulaPopup(object obj)
        {
            var windowvieweule = new STUIViews.EULA.EulaView();
            var vmEULA = new EULAViewModel();
            vmEULA.RequestClose += (param0, param1) => windowvieweule.Close();
            windowvieweule.VM = vmEULA;
            windowvieweule.ShowDialog();
        }

        /// <summary>
        /// When closure is not allowed, shows the IDS_HOME_016 message and returns false; when it
        /// is allowed, returns true with no message.
        /// </summary>
        public override bool IsWindowClosureAllowed()
        {
            if (!AllowWindowClosure)
            {
                UILoger.Log("Process running", LogLevelEnum.I);
                ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_HOME_016"), MessageBoxButton.OK, null);
            }
            return AllowWindowClosure;
        }

        /// <summary>
        /// AllowWindowClosure is set before OnRequestClose, so IsWindowClosureAllowed returns true
        /// without the message if it is consulted during this close; nothing here resets it to
        /// false.
        /// </summary>
        public void CloseWindow(object o)
        {
            AllowWindowClosure = true;
            OnRequestClose(o);
        }

        /// <summary>
        /// A running process is only logged and does not stop the teardown. If closing the help
        /// window throws, stopping detection is skipped, the error is logged, and alreadyClose
        /// prevents a retry.
        /// </summary>
        public void CloseWindowRequest(object o)
        {
            if (ApplicationEnvironment.GetInstance().IsSomeProcessRunning) { UILoger.Log("Process running", LogLevelEnum.I); }

            if (!alreadyClose)
            {
                alreadyClose = true;
                try
                {
                    if (helpViewerWnd != null)
                    {
                        helpViewerWnd.Close();
                    }

                    SystemEnvironment.GetInstance().StopDeviceDetection();
                }
                catch (Exception ex)
                {
                    UILoger.Log("An error occured while unmounting the RP:" + ex.Message, LogLevelEnum.E);
                }
            }
        }

        /// <summary>
        /// The view becomes the main view before its view model is assigned, the same order the
        /// home navigation uses.
        /// </summary>
        private static void OpenActivityLogPage(object o)
        {
            var view = new STUIViews.ActivityLog.ActivityLogMainView();
            ViewBase.ChangeMainView(view, false);
            view.VM = new WeldeVia.Implementation.ActivityLog.ActivityLogViewModel();
        }

        private static bool OnOpenActivityLogPage(object o)
        {
            return true;
        }

        /// <summary>
        /// Reached from the system event and from UpdateScreenSize. MainWindow is passed by ref
        /// through a local, so UpdateSizeScreen may change or replace it. Its four sizes are then
        /// copied back onto MainWindow, and orientation is recomputed from the primary screen.
        /// </summary>
        private void SystemEventsDisplaySettingsChanged(object sender, EventArgs e)
        {
            //to be sure that WindowEx is ended
            Thread.Sleep(700);
            var mainWindow = MainWindow;
            ScreenSettingsHandler.UpdateSizeScreen(ref mainWindow, this);
            MainWindow.Height = mainWindow.Height;
            MainWindow.Width = mainWindow.Width;
            MainWindow.MinHeight = mainWindow.MinHeight;
            MainWindow.MinWidth = mainWindow.MinWidth;
            IsLandscapeOrientation = SystemParameters.PrimaryScreenWidth > SystemParameters.PrimaryScreenHeight;
        }

        /// <summary>
        /// Passes nulls because the handler reads neither sender nor event args; the 700 ms sleep
        /// applies on this path too.
        /// </summary>
        private void UpdateScreenSize(object o)
        {
            SystemEventsDisplaySettingsChanged(null, null);
        }

        private void About(object o)
        {
            CloseMenu(o);
            var windowview = new STUIViews.About.About();
            var vmview = new WeldeVia.Implementation.About.AboutViewModel();
            windowview.VM = vmview;
            windowview.ShowDialog();
        }

        /// <summary>
        /// Example: InstallPath C:\App with BaseLanguage FR gives C:\App\locale\Help\fr\index.htm.
        /// If that file is absent, only a log line is written.
        /// </summary>
        private void OpenHelp(object o)
        {
            CloseMenu(o);
            string activeLanguage = GenericTranslateManager.Instance.BaseLanguage;

            string indexfile = RegistryHelper.ReadInRegistryDataSafe("InstallPath");
            indexfile = indexfile + "\\locale\\Help\\" + activeLanguage.ToLower() + "\\index.htm";

            if (File.Exists(indexfile))
            {
                // Process.Start is given the page file itself rather than a program, so what opens
                // it depends on the start settings and the file association.
                var process = new Process { StartInfo = { FileName = indexfile } };
                process.Start();
            }
            else
            {
                UILoger.Log("HELP : File not found : " + indexfile, LogLevelEnum.I);
            }
        }

        /// <summary>
        /// Toggles the menu, so a second click closes it.
        /// </summary>
        private void OpenSettings(object o)
        {
            SettingsIsEnable = !SettingsIsEnable;
        }

        /// <summary>
        /// Fetches the web update info and runs CheckForUpdate on it before reading
        /// IsUpdateAvailable. Both popups are modal and owned by the application's main window. Any
        /// exception from these steps, including from the popups, is logged and reported with the
        /// IDS_ERR_006 message.
        /// </summary>
        private void OpenUpdatePage(object o)
        {
            CloseMenu(o);
            try
            {
                var webUpdateInfo = UpdateManager.GetInstance().GetWebUpdateInfo();
                UpdateManager.GetInstance().CheckForUpdate(webUpdateInfo);

                if (!webUpdateInfo.IsUpdateAvailable)
                {
                    var vmUpToDate = new UpToDateViewModel();
                    var UpToDateWindow = new STUIViews.Update.UpToDatePopup();
                    UpToDateWindow.VM = vmUpToDate;
                    UpToDateWindow.Owner = Application.Current.MainWindow;
                    UpToDateWindow.ShowDialog();
                }
                else
                {
                    // The registry flag is written as the string true before the What's New popup
                    // opens.
                    RegistryHelper.WriteInRegistryDataSafe("DisplayWebUpdateAvailable", "true");

                    var vmWhatsNew = new WhatsNewPopupViewModel(webUpdateInfo);
                    var WhatsNewWindow = new STUIViews.Update.WhatsNewPopup();
                    WhatsNewWindow.VM = vmWhatsNew;
                    WhatsNewWindow.Owner = Application.Current.MainWindow;
                    WhatsNewWindow.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                UILoger.Log(string.Format("Error while checking for update: {0}", ex.Message));

                ViewModelFactory.ShowMessageBox(GenericTranslateManager.GetInstance().getValueByKey("IDS_ERR_006"), MessageBoxButton.OK, null);
            }
        }
        #endregion
    }
    #endregion
}
