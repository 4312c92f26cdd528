/*
 * Holds the cloud backup settings shown in the UI and moves them between a profile.xml file under
 * the registry install path, the registry, an OLAccountManager credential store and the backup
 * service. The private constructor sets defaults, takes a server URL from app settings when one is
 * present, allocates the lists and the 168-entry Hours array, and then calls LoadSettings.
 * LoadSettings overwrites fields with values from the registry, the XML and the account manager.
 * SaveSettings reverses the flow: it loads the existing XML, reuses or creates each element by its
 * absolute path, rebuilds the folder filters and excluded extensions, saves the file, and then
 * starts, notifies or stops the service depending on CloudBackupEnabled. Setting
 * CloudBackupEnabled or BUseProxy triggers a full save, while the other property setters only
 * raise change notifications.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Xml;
using DsProtectionIndex;
using eu_me_UserControlWPF.Core;
using STOLIndexManagement;
using STUICore.Backup.Cloud;
using STUICore.Core;
using STUICore.DashBoard;
using STUICore.Logging;
using STUICore.Pulse;
using STUIMvvmCommon.ViewModel;

namespace WeldeVia.Implementation.Backup.CloudBackup
{
    /// <summary>
    /// Most settings are kept as strings such as "0"/"1" flags because they are written verbatim as
    /// XML element text; only CloudBackupEnabled, BUseProxy and Hours are typed as bools.
    /// </summary>
    public class SettingsDataViewModel : ViewModelBase
    {
        private const string ProfileFilePath = "OnlineCDPProfile.xml";
        /// <summary>
        /// Relative folder appended to the common app data path; the trailing separator makes the
        /// combined result end in a backslash.
        /// </summary>
        private const string ProfilesFolderPath = @"Profiles\";
        /// <summary>
        /// LoadSettings writes this field directly through bool.TryParse instead of the property,
        /// so loading does not run the setter's SaveSettings call; an unparsable or missing
        /// registry value makes it false.
        /// </summary>
        private bool cloudBackupEnabled;

        /// <summary>
        /// Default kept when the profile has no Allocation value; LoadSettings writes the field
        /// directly through Enum.TryParse, which on a failed parse sets it to the enum's zero value
        /// instead of keeping MEDIUM.
        /// </summary>
        private CloudBackupCPUAllocation cloudCpuAllocation = CloudBackupCPUAllocation.MEDIUM;
        /// <summary>
        /// String defaults here survive only when LoadSettings finds no profile file or an empty
        /// element for the setting, since every load step skips empty values.
        /// </summary>
        private string enableBrowser = "1";
        private string proxyHost = string.Empty;
        private string proxyPort = string.Empty;
        private string serverURL = string.Empty;
        private string tempFolderPath = string.Empty;
        /// <summary>
        /// BUseProxy treats only the exact text "1" as enabled.
        /// </summary>
        private string useProxy = "0";
        private string useTempFolder = "0";
        private string userName = string.Empty;
        private string versionCount = "3";
        private string versionDelayOf = "0";

        /// <summary>
        /// Order matters: the lists and Hours must exist before LoadSettings, because it appends to
        /// FolderInfo and adds to ExcludedFileTypes, and the app-settings URL is set first so that
        /// a PoolServer value in the profile can replace it.
        /// </summary>
        private SettingsDataViewModel()
        {
            // A missing or empty app setting leaves ServerURL empty until the profile supplies
            // one.
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["OnlineBackupDefaultServerURL"]))
            {
                ServerURL = ConfigurationManager.AppSettings["OnlineBackupDefaultServerURL"];
            }

            FolderInfo = new List<FileSystemInfo>();
            // All flags start false; SaveSettings turns the array into one '0' or '1' character
            // per element.
            Hours = new bool[168];
            ExcludedFileTypes = new List<string>();

            LoadSettings();
        }

        /// <summary>
        /// Each assignment, even of the same value, runs SaveSettings, which rewrites the XML and
        /// registry and starts, notifies or stops the service.
        /// </summary>
        public bool CloudBackupEnabled
        {
            get
            {
                return cloudBackupEnabled;
            }
            set
            {
                cloudBackupEnabled = value;
                OnPropertyChanged("CloudBackupEnabled");
                SaveSettings();
            }
        }

        /// <summary>
        /// The setter only notifies; the new value reaches the profile as its integer value on the
        /// next SaveSettings call.
        /// </summary>
        public CloudBackupCPUAllocation CloudCpuAllocation
        {
            get
            {
                return cloudCpuAllocation;
            }
            set
            {
                cloudCpuAllocation = value;
                OnPropertyChanged("CloudCPUAllocation");
            }
        }

        public string EnableBrowser
        {
            get
            {
                return enableBrowser;
            }
            set
            {
                enableBrowser = value;
                OnPropertyChanged("EnableBrowser");
            }
        }

        /// <summary>
        /// SaveSettings writes each entry lower-cased under Exclusions/vista/extension;
        /// LoadSettings replaces this list with a new instance instead of adding to it.
        /// </summary>
        public List<string> ExcludedFileTypes { get; set; }

        /// <summary>
        /// Entries are DirectoryInfo or FileInfo, and the runtime type decides whether AddFilter
        /// writes Directory or File as Param1; LoadSettings appends to this list rather than
        /// replacing it.
        /// </summary>
        public List<FileSystemInfo> FolderInfo { get; set; }

        /// <summary>
        /// LoadSettings sets this to "CDPProfile", while SaveSettings writes the fixed text
        /// "OnlineCDP" as ProfileName and does not read this property.
        /// </summary>
        public string ProfileName { get; set; }

        public string ProxyHost
        {
            get
            {
                return proxyHost;
            }
            set
            {
                proxyHost = value;
                OnPropertyChanged("ProxyHost");
            }
        }

        public string ProxyPort
        {
            get
            {
                return proxyPort;
            }
            set
            {
                proxyPort = value;
                OnPropertyChanged("ProxyPort");
            }
        }

        /// <summary>
        /// LoadSettings fills the three SecureStrings one character at a time from the account
        /// manager's output; SaveSettings turns them back into plain strings only to pass them to
        /// SetSECParameters.
        /// </summary>
        public SecureString ProxyUserLogin { get; set; }

        public SecureString ProxyUserPwd { get; set; }

        /// <summary>
        /// When Pwd is null, SaveSettings skips the account manager call entirely and does not
        /// start or notify the service.
        /// </summary>
        public SecureString Pwd { get; set; }

        /// <summary>
        /// Builds a new list of full paths on every read, so changes made to the returned list do
        /// not reach FolderInfo.
        /// </summary>
        public List<string> SelectionList
        {
            get
            {
                var selList = FolderInfo.Select(x => x.FullName).ToList();
                return selList;
            }
        }

        public string ServerURL
        {
            get
            {
                return serverURL;
            }
            set
            {
                serverURL = value;
                OnPropertyChanged("ServerURL");
            }
        }

        public string TempFolderPath
        {
            get
            {
                return tempFolderPath;
            }
            set
            {
                tempFolderPath = value;
                OnPropertyChanged("TempFolderPath");
            }
        }

        public string UseProxy
        {
            get
            {
                return useProxy;
            }
            set
            {
                useProxy = value;
                OnPropertyChanged("UseProxy");
            }
        }

        public string UseTempFolder
        {
            get
            {
                return useTempFolder;
            }
            set
            {
                useTempFolder = value;
                OnPropertyChanged("UseTempFolder");
            }
        }

        public string UserName
        {
            get
            {
                return userName;
            }
            set
            {
                userName = value;
                OnPropertyChanged("UserName");
            }
        }

        public string VersionCount
        {
            get
            {
                return versionCount;
            }
            set
            {
                versionCount = value;
                OnPropertyChanged("VersionCount");
            }
        }

        /// <summary>
        /// SaveSettings writes this value under both the VersionDelay and VersionDelayOF elements,
        /// but LoadSettings reads only VersionDelayOF.
        /// </summary>
        public string VersionDelayOf
        {
            get
            {
                return versionDelayOf;
            }
            set
            {
                versionDelayOf = value;
                OnPropertyChanged("VersionDelayOF");
            }
        }

        /// <summary>
        /// A boolean view over UseProxy: any text other than exactly "1", such as "true" or " 1",
        /// reads as false. Setting it writes "1" or "0" through UseProxy and then saves everything.
        /// </summary>
        public bool BUseProxy
        {
            get
            {
                if (UseProxy == "1")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (value)
                {
                    UseProxy = "1";
                }
                else
                {
                    UseProxy = "0";
                }

                OnPropertyChanged("bUseProxy");
                SaveSettings();
            }
        }

        /// <summary>
        /// SaveSettings writes one character for each element whatever the array length, while
        /// LoadSettings rebuilds a 168-element array and reads at most 168 characters, so a round
        /// trip works as intended only when the length stays 168.
        /// </summary>
        public bool[] Hours { get; set; }

        #region Public Methods

        /// <summary>
        /// This method gets the specified profiles folder path under CommonAppData. If the folder does not exits the method will try and create it.
        /// </summary>
        /// <returns>Fully specified path of the Profiles folder</returns>
        public static string GetProfilesFolderPath()
        {
            // A failure to create the folder is logged and swallowed, so callers still get the
            // path even when the folder does not exist.
            var profilesPath = Path.Combine(PathHelper.GetStCommonAppDataPath(),
                ProfilesFolderPath);

            try
            {
                if (!Directory.Exists(profilesPath))
                {
                    Directory.CreateDirectory(profilesPath);
                }
            }
            catch (Exception e)
            {
                UILoger.Log(string.Format("Error while creating profile folder ({0}): {1}", profilesPath, e.Message));
            }

            return profilesPath;
        }
        /// <summary>
        /// Save cloud settings in service config file
        /// </summary>
        public void SaveSettings()
        {
            // The profile path is <InstallPath>\Components\OnlineCDP\profile.xml, the same file
            // LoadSettings reads.
            var installFolder = RegistryHelper.ReadInRegistryDataSafe("InstallPath");
            var serviceInstallFolder = Path.Combine(installFolder, @"Components\OnlineCDP");

            var sProfilePath = Path.Combine(serviceInstallFolder, "profile.xml");

            // The user name goes to the registry before any XML work, so it is stored even when a
            // later step throws; LoadSettings reads it back as CloudUserName.
            RegistryHelper.WriteInRegistryDataSafe("CloudUserName", UserName);

            // A load failure is only logged: a missing or malformed file leaves xmlDoc without
            // content, so the steps below build the whole tree from scratch and then overwrite the
            // file.
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                using (FileStream fs = File.Open(sProfilePath, FileMode.Open, FileAccess.Read))
                {
                    xmlDoc.Load(fs);
                    fs.Close();
                }
            }
            catch (XmlException e)
            {
                UILoger.Log(string.Format("Error in SaveProfileInfo while loading profile xml file ({0}): {1}",
                    sProfilePath, e.Message));
            }
            catch (FileLoadException fle)
            {
                UILoger.Log(string.Format("Error in SaveProfileInfo while opening profile xml file ({0}): {1}",
                    sProfilePath, fle.Message));
            }
            catch (Exception e)
            {
                UILoger.Log(string.Format("Error in SaveProfileInfo while loading profile xml file ({0}): {1}",
                    sProfilePath, e.Message));
            }

            // CreateNode reuses an existing node at /BackupWiz/... or appends a new one. Types and
            // Exclusions/vista are emptied with RemoveAll so that the filters and extensions are
            // rebuilt from the current lists instead of piling up on each save.
            var nBackupWiz = CreateNode(xmlDoc, null, "BackupWiz");
            var nOnlineCDPSettings = CreateNode(xmlDoc, nBackupWiz, "OnlineCDP_Settings");
            var nTypes = CreateNode(xmlDoc, nBackupWiz, "Types");
            nTypes.RemoveAll();

            var nExclusions = CreateNode(xmlDoc, nBackupWiz, "Exclusions");

            var nVista = CreateNode(xmlDoc, nExclusions, "vista");
            nVista.RemoveAll();

            // Fixed values are written on every save next to the user settings; SetTextValue
            // replaces the content of each element rather than adding a duplicate.
            SetTextValue(xmlDoc, nBackupWiz, "ProfileName", "OnlineCDP");
            SetTextValue(xmlDoc, nOnlineCDPSettings, "Allocation", ((int)CloudCpuAllocation).ToString());
            SetTextValue(xmlDoc, nOnlineCDPSettings, "UseVSSForLockedFiles", "1");
            SetTextValue(xmlDoc, nOnlineCDPSettings, "resource", "en-ca.dll");
            SetTextValue(xmlDoc, nOnlineCDPSettings, "FirstTimeRun", "0");
            SetTextValue(xmlDoc, nOnlineCDPSettings, "UseProxy", UseProxy);

            SetTextValue(xmlDoc, nOnlineCDPSettings, "ProxyHost", ProxyHost);
            SetTextValue(xmlDoc, nOnlineCDPSettings, "ProxyPort", ProxyPort);
            SetTextValue(xmlDoc, nOnlineCDPSettings, "PoolServer", ServerURL);
            // The server URL is also shared through the work context, just as LoadSettings does
            // after loading.
            STCommonData.Context.WorkContext.Instance.ContextSettings["OLServerURL"] = ServerURL;

            // Proxy is cleared first and is refilled only when the account manager call succeeds
            // and returns a three-part message, so any other outcome leaves the element empty.
            SetTextValue(xmlDoc, nOnlineCDPSettings, "Proxy", string.Empty);
            if (Pwd != null)
            {
                var sErrMsg = string.Empty;
                var bSet = false;

                var olAccountManager = new OLAccountManager();
                // Proxy credentials are passed only when both the login and the password are set;
                // otherwise the else branch sends empty strings for them.
                if (ProxyUserLogin != null &&
                    ProxyUserPwd != null)
                {
                    string sUserPwd;
                    IntPtr unmanagedString = IntPtr.Zero;
                    try
                    {
                        // Each SecureString is copied to a BSTR and read back as a managed string;
                        // if the conversion throws, the value becomes an empty string and the save
                        // carries on.
                        unmanagedString = Marshal.SecureStringToBSTR(Pwd);
                        sUserPwd = Marshal.PtrToStringBSTR(unmanagedString);
                    }
                    catch
                    {
                        sUserPwd = string.Empty;
                    }
                    finally
                    {
                        unmanagedString = IntPtr.Zero;
                    }

                    string sProxyLogin;
                    try
                    {
                        unmanagedString = Marshal.SecureStringToBSTR(ProxyUserLogin);
                        sProxyLogin = Marshal.PtrToStringBSTR(unmanagedString);
                    }
                    catch
                    {
                        sProxyLogin = string.Empty;
                    }
                    finally
                    {
                        unmanagedString = IntPtr.Zero;
                    }

                    string sProxyPwd;
                    try
                    {
                        unmanagedString = Marshal.SecureStringToBSTR(ProxyUserPwd);
                        sProxyPwd = Marshal.PtrToStringBSTR(unmanagedString);
                    }
                    catch
                    {
                        sProxyPwd = string.Empty;
                    }

                    // SetSECParameters reports through sErrMsg as well as through its return
                    // value; the message text is parsed below to fill the Proxy element.
                    bSet = olAccountManager.SetSECParameters(UserName, sUserPwd, sProxyLogin, sProxyPwd, ref sErrMsg);
                }
                else
                {
                    string sUserPwd;
                    IntPtr unmanagedString = IntPtr.Zero;
                    try
                    {
                        unmanagedString = Marshal.SecureStringToBSTR(Pwd);
                        sUserPwd = Marshal.PtrToStringBSTR(unmanagedString);
                    }
                    catch
                    {
                        sUserPwd = string.Empty;
                    }
                    finally
                    {
                        unmanagedString = IntPtr.Zero;
                    }

                    bSet = olAccountManager.SetSECParameters(UserName, sUserPwd, string.Empty, string.Empty,
                        ref sErrMsg);
                }

                if (bSet)
                {
                    // The message is split on '|' and used only when it has exactly three parts,
                    // the third becoming the Proxy element: "a|b|c" sets Proxy to "c".
                    // LoadSettings later passes this stored value back to GetSECParameters.
                    var aStr = sErrMsg.Split(new[] { '|' });
                    if (aStr.Length == 3)
                    {
                        SetTextValue(xmlDoc, nOnlineCDPSettings, "Proxy", aStr[2]);
                    }
                }
            }

            SetTextValue(xmlDoc, nOnlineCDPSettings, "EnableBrowser", EnableBrowser);
            SetTextValue(xmlDoc, nOnlineCDPSettings, "FileSelection", "0");
            SetTextValue(xmlDoc, nOnlineCDPSettings, "FolderSelection", "1");
            SetTextValue(xmlDoc, nOnlineCDPSettings, "LoggingLevel", "10");
            SetTextValue(xmlDoc, nOnlineCDPSettings, "Suspend", "0");
            // VersionDelayOf is written under two element names, and only VersionDelayOF is read
            // back on load.
            SetTextValue(xmlDoc, nOnlineCDPSettings, "VersionCount", VersionCount);
            SetTextValue(xmlDoc, nOnlineCDPSettings, "VersionDelay", VersionDelayOf);
            SetTextValue(xmlDoc, nOnlineCDPSettings, "VersionDelayOF", VersionDelayOf);
            SetTextValue(xmlDoc, nOnlineCDPSettings, "NeedArchive", "0");
            SetTextValue(xmlDoc, nOnlineCDPSettings, "SkipHiddenFiles", "1");
            SetTextValue(xmlDoc, nOnlineCDPSettings, "DoTimeSync", "1");

            // Each Hours flag becomes one character in array order: flags true, false, true give
            // "101". LoadSettings maps '1' back to true.
            var sTime = string.Empty;

            foreach (var bCurH in Hours)
            {
                if (bCurH)
                {
                    sTime += "1";
                }
                else
                {
                    sTime += "0";
                }
            }

            SetTextValue(xmlDoc, nOnlineCDPSettings, "hours", sTime);

            // Paths are stored as CDATA, which GetCDataValue expects on load. An empty
            // TempFolderPath falls back to a Temp subfolder of the service folder,
            // <InstallPath>\Components\OnlineCDP\Temp.
            SetCDataValue(xmlDoc, nOnlineCDPSettings, "LogLocation", serviceInstallFolder);
            if (string.IsNullOrEmpty(TempFolderPath))
            {
                SetCDataValue(xmlDoc, nOnlineCDPSettings, "TemporaryFilesLocation",
                    Path.Combine(serviceInstallFolder, "Temp"));
            }
            else
            {
                SetCDataValue(xmlDoc, nOnlineCDPSettings, "TemporaryFilesLocation", TempFolderPath);
            }

            // Extensions are lower-cased on write, so "PDF" is stored as "pdf"; AddTextValue
            // always appends, so duplicate list entries give duplicate elements.
            var aExcludedFiles = ExcludedFileTypes.ToArray();

            foreach (var sCurExt in aExcludedFiles)
            {
                AddTextValue(xmlDoc, nVista, "extension", sCurExt.ToLower());
            }

            // Appends one Filter element per FolderInfo entry to the Types node that was emptied
            // above.
            foreach (var fsNode in FolderInfo)
            {
                AddFilter(xmlDoc, nTypes, fsNode);
            }

            // The whole document is written back to the same path; if Save throws, none of the
            // steps below run, so the enabled flag, pulse info and service state stay as they
            // were.
            xmlDoc.Save(sProfilePath);

            // The service executable path is placed in the work context before any service call
            // below.
            var serviceManager = new OLBackupServiceManager();
            STCommonData.Context.WorkContext.Instance.ContextSettings["OLBackupServiceExePath"] =
                Path.Combine(serviceInstallFolder, "Backup.exe");

            // Both branches store the enabled flag and the app path in the registry and in the
            // pulse info; only the enabled branch recomputes the protection index and persists the
            // dashboard and pulse data.
            if (CloudBackupEnabled)
            {
                RegistryHelper.WriteInRegistryDataSafe("OnlineCDPEnabled", CloudBackupEnabled.ToString());
                PulseXmlManager.GetInstance().PulseInfo.IsCloudCdpActivated = CloudBackupEnabled;
                RegistryHelper.WriteInRegistryDataSafe("OnlineCDPAppPath", serviceInstallFolder);

                // Compute and Save Protection Index
                DsProtectionIndex.ProtectionIndex.GetInstance().UpdateIndex();
                PulseXmlManager.GetInstance().PulseInfo.ProtectionIndex =
                    DsProtectionIndex.ProtectionIndex.GetInstance().Index;

                var dbi = DashBoardInfoHandler.GetDashBoardInfo();
                dbi.ProtectionIndex = DsProtectionIndex.ProtectionIndex.GetInstance().Index;

                DashBoardInfoHandler.SaveDashBoardInfo(dbi);
                PulseXmlManager.GetInstance().SavePulseInfo();

                // The service is started or notified only when the user name, server URL and
                // password are set and at least one folder is selected; otherwise the settings are
                // saved but the service is left alone.
                if (!string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(ServerURL) && (Pwd != null) &&
                    (FolderInfo.Count > 0))
                {
                    // A running service is told to reload its settings; any other state triggers a
                    // start.
                    if (serviceManager.ServiceState == enumOnlineBackupServiceState.Running)
                    {
                        serviceManager.NotifySettingsUpdate();
                    }
                    else
                    {
                        serviceManager.StartService();
                    }
                }
            }
            else
            {
                RegistryHelper.WriteInRegistryDataSafe("OnlineCDPEnabled", CloudBackupEnabled.ToString());

                PulseXmlManager.GetInstance().PulseInfo.IsCloudCdpActivated = CloudBackupEnabled;
                RegistryHelper.WriteInRegistryDataSafe("OnlineCDPAppPath", serviceInstallFolder);
                // Disabling stops the service only when it is running; any other state is left as
                // is.
                if (serviceManager.ServiceState == enumOnlineBackupServiceState.Running)
                {
                    serviceManager.StopService();
                }
            }
        }
        #endregion

        #region Private Method

        /// <summary>
        /// Builds a Filter element with FilterName, Param1 and Value children, and does nothing
        /// when the parent is null. For a DirectoryInfo of C:\Data the result is FilterName
        /// TreeView_Folder, Param1 Directory, Value C:\Data; any other FileSystemInfo gets Param1
        /// File. LoadSettings reads these three child names back.
        /// </summary>
        private void AddFilter(XmlDocument xmlDoc, XmlNode parentNode, FileSystemInfo fsItem)
        {
            if (parentNode != null)
            {
                var newXmlNode = xmlDoc.CreateNode(XmlNodeType.Element, "Filter", xmlDoc.NamespaceURI);
                var filteName = xmlDoc.CreateNode(XmlNodeType.Element, "FilterName", xmlDoc.NamespaceURI);
                newXmlNode.AppendChild(filteName);

                var filterType = xmlDoc.CreateNode(XmlNodeType.Element, "Param1", xmlDoc.NamespaceURI);
                newXmlNode.AppendChild(filterType);

                var filterValue = xmlDoc.CreateNode(XmlNodeType.Element, "Value", xmlDoc.NamespaceURI);
                newXmlNode.AppendChild(filterValue);

                if (fsItem is DirectoryInfo)
                {
                    filteName.InnerText = "TreeView_Folder";
                    filterType.InnerText = "Directory";
                }
                else
                {
                    filteName.InnerText = "TreeView_Folder";
                    filterType.InnerText = "File";
                }

                filterValue.InnerText = fsItem.FullName;

                // Add new node under parent node
                parentNode.AppendChild(newXmlNode);
            }
        }

        /// <summary>
        /// Unlike SetTextValue, this never looks up an existing element, so every call appends a
        /// new one; that is why SaveSettings empties the vista node before adding extensions. A
        /// null or empty value leaves the new element empty.
        /// </summary>
        private void AddTextValue(XmlDocument xmlDoc, XmlNode parentNode, string valueName, string value)
        {
            var newXmlNode = xmlDoc.CreateNode(XmlNodeType.Element, valueName, xmlDoc.NamespaceURI);
            if (parentNode == null)
            {
                xmlDoc.AppendChild(newXmlNode);
            }
            else
            {
                parentNode.AppendChild(newXmlNode);
            }

            newXmlNode.RemoveAll();
            if (!string.IsNullOrEmpty(value))
            {
                newXmlNode.InnerText = value;
            }
        }

        /// <summary>
        /// Builds an absolute path by walking up from parentNode and prefixing each ancestor's
        /// name, skipping the document node. For parent OnlineCDP_Settings under BackupWiz and name
        /// Allocation, the path is /BackupWiz/OnlineCDP_Settings/Allocation. The first match at
        /// that path is reused; otherwise a new element is appended to parentNode, or to the
        /// document when parentNode is null, which XmlDocument allows only while it has no root
        /// element yet.
        /// </summary>
        private XmlNode CreateNode(XmlDocument xmlDoc, XmlNode parentNode, string nodeName)
        {
            var xmlCurrNode = parentNode;
            var sNodePath = "/" + nodeName;

            while (xmlCurrNode != null)
            {
                if (xmlCurrNode.Name != "#document")
                {
                    sNodePath = "/" + xmlCurrNode.Name + sNodePath;
                }

                xmlCurrNode = xmlCurrNode.ParentNode;
            }

            var newXmlNode = xmlDoc.SelectSingleNode(sNodePath);
            if (newXmlNode == null)
            {
                newXmlNode = xmlDoc.CreateNode(XmlNodeType.Element, nodeName, xmlDoc.NamespaceURI);
                if (parentNode == null)
                {
                    xmlDoc.AppendChild(newXmlNode);
                }
                else
                {
                    parentNode.AppendChild(newXmlNode);
                }
            }

            return newXmlNode;
        }

        /// <summary>
        /// Returns text only when the node's first child is a CDATA section; a plain text child, a
        /// node with no children, a missing node or any exception all give an empty string, which
        /// LoadSettings treats as "keep the current value".
        /// </summary>
        private string GetCDataValue(XmlDocument xmldoc, string valuePath)
        {
            var retValue = string.Empty;

            try
            {
                var node = xmldoc.SelectSingleNode(valuePath);
                if (node != null)
                {
                    try
                    {
                        var sectNode = node.ChildNodes[0];

                        if (sectNode is XmlCDataSection)
                        {
                            var sectValue = sectNode as XmlCDataSection;
                            retValue = sectValue.Value;
                        }
                    }
                    catch
                    {
                        // ignored
                    }
                }
            }
            catch
            {
                // ignored
            }

            return retValue;
        }

        /// <summary>
        /// Returns the InnerText of the first node that matches, so the text of all descendants is
        /// joined together; a missing node or an invalid XPath gives an empty string, and callers
        /// then keep their current value.
        /// </summary>
        private string GetValue(XmlDocument xmldoc, string valuePath)
        {
            var retValue = string.Empty;

            try
            {
                var node = xmldoc.SelectSingleNode(valuePath);
                if (node != null)
                {
                    retValue = node.InnerText;
                }
            }
            catch
            {
                // ignored
            }

            return retValue;
        }

        /// <summary>
        /// Reads the same profile path that SaveSettings writes. With no file it returns before
        /// touching the registry, so cloudBackupEnabled and UserName keep their defaults. An
        /// XmlException or FileLoadException is logged and loading goes on with an empty document,
        /// so only registry and account manager values apply; any other exception ends loading.
        /// </summary>
        private void LoadSettings()
        {
            var installFolder = RegistryHelper.ReadInRegistryDataSafe("InstallPath");
            var serviceInstallFolder = Path.Combine(installFolder, @"Components\OnlineCDP");

            var sProfilePath = Path.Combine(serviceInstallFolder, "profile.xml");

            if (!File.Exists(sProfilePath))
            {
                return;
            }

            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                using (FileStream fs = File.Open(sProfilePath, FileMode.Open, FileAccess.Read))
                {
                    xmlDoc.Load(fs);
                    fs.Close();
                }
            }
            catch (XmlException e)
            {
                UILoger.Log(string.Format("Error in LoadProfileInfo while loading profile xml file ({0}): {1}",
                    sProfilePath, e.Message));
            }
            catch (FileLoadException fle)
            {
                UILoger.Log(string.Format("Error in LoadProfileInfo while opening profile xml file ({0}): {1}",
                    sProfilePath, fle.Message));
            }
            catch (Exception e)
            {
                UILoger.Log(string.Format("Error in LoadProfileInfo while loading profile xml file ({0}): {1}",
                    sProfilePath, e.Message));
                return;
            }

            try
            {
                // The profile name is fixed here and is not taken from the XML.
                ProfileName = "CDPProfile";

                // Determine if the profile is the current used one.
                bool.TryParse(RegistryHelper.ReadInRegistryDataSafe("OnlineCDPEnabled"), out cloudBackupEnabled);

                // The registry user name is applied first and may be replaced below by the name
                // the account manager returns together with the password.
                var sTempValue = RegistryHelper.ReadInRegistryDataSafe("CloudUserName");
                if (!string.IsNullOrEmpty(sTempValue))
                {
                    UserName = sTempValue;
                }

                sTempValue = GetValue(xmlDoc, "/BackupWiz/OnlineCDP_Settings/UseProxy");
                if (!string.IsNullOrEmpty(sTempValue))
                {
                    UseProxy = sTempValue;
                }

                sTempValue = GetValue(xmlDoc, "/BackupWiz/OnlineCDP_Settings/ProxyHost");
                if (!string.IsNullOrEmpty(sTempValue))
                {
                    ProxyHost = sTempValue;
                }

                sTempValue = GetValue(xmlDoc, "/BackupWiz/OnlineCDP_Settings/ProxyPort");
                if (!string.IsNullOrEmpty(sTempValue))
                {
                    ProxyPort = sTempValue;
                }

                // ServerURL keeps the app-settings default unless the profile has a PoolServer
                // value; the resulting URL is placed in the work context either way.
                sTempValue = GetValue(xmlDoc, "/BackupWiz/OnlineCDP_Settings/PoolServer");
                if (!string.IsNullOrEmpty(sTempValue))
                {
                    ServerURL = sTempValue;
                }

                STCommonData.Context.WorkContext.Instance.ContextSettings["OLServerURL"] = ServerURL;

                // The account and password go to GetSECParameters as empty strings; only the
                // stored Proxy value is passed in, and the results come back through sDataPass and
                // sErrMsg.
                string sAccount = string.Empty,
                    sPwd = string.Empty,
                    sProxyAccount = string.Empty,
                    sDataPass = string.Empty,
                    sErrMsg = string.Empty;

                sTempValue = GetValue(xmlDoc, "/BackupWiz/OnlineCDP_Settings/Proxy");
                if (!string.IsNullOrEmpty(sTempValue))
                {
                    sProxyAccount = sTempValue;
                }

                var olAccountManager = new OLAccountManager();
                var bGet = olAccountManager.GetSECParameters(sAccount, sPwd, sProxyAccount, ref sDataPass,
                    ref sErrMsg);

                if (bGet)
                {
                    // sDataPass is expected as "name:secret", so "u1:p1" sets UserName to u1 and
                    // Pwd to p1. A value with any other number of ':' parts, such as a secret that
                    // contains ':', is ignored, and the local copies are blanked after splitting.
                    var aStr = sDataPass.Split(new[] { ':' });
                    sDataPass = string.Empty;
                    if (aStr.Length == 2)
                    {
                        UserName = aStr[0];
                        Pwd = new SecureString();
                        var sEncr1 = aStr[1];
                        foreach (var t in sEncr1)
                        {
                            Pwd.AppendChar(t);
                        }
                    }

                    // sErrMsg carries the proxy login and password as "login:password" under the
                    // same two-part rule; any other shape leaves the proxy SecureStrings unset.
                    aStr = sErrMsg.Split(new[] { ':' });
                    sErrMsg = string.Empty;
                    if (aStr.Length == 2)
                    {
                        ProxyUserLogin = new SecureString();
                        var sEncr1 = aStr[0];
                        foreach (var t in sEncr1)
                        {
                            ProxyUserLogin.AppendChar(t);
                        }

                        ProxyUserPwd = new SecureString();
                        var sEncr2 = aStr[1];
                        foreach (var t in sEncr2)
                        {
                            ProxyUserPwd.AppendChar(t);
                        }
                    }
                }

                // Enum.TryParse accepts both member names and the numeric text that SaveSettings
                // writes for Allocation.
                sTempValue = GetValue(xmlDoc, "/BackupWiz/OnlineCDP_Settings/Allocation");
                if (!string.IsNullOrEmpty(sTempValue))
                {
                    Enum.TryParse(sTempValue, out cloudCpuAllocation);
                }

                sTempValue = GetValue(xmlDoc, "/BackupWiz/OnlineCDP_Settings/EnableBrowser");
                if (!string.IsNullOrEmpty(sTempValue))
                {
                    EnableBrowser = sTempValue;
                }

                sTempValue = GetValue(xmlDoc, "/BackupWiz/OnlineCDP_Settings/VersionDelayOF");
                if (!string.IsNullOrEmpty(sTempValue))
                {
                    VersionDelayOf = sTempValue;
                }

                sTempValue = GetValue(xmlDoc, "/BackupWiz/OnlineCDP_Settings/VersionCount");
                if (!string.IsNullOrEmpty(sTempValue))
                {
                    VersionCount = sTempValue;
                }

                // Each '1' sets the flag at the same position, and any other character leaves it
                // false: "0110" sets flags 1 and 2. A shorter string leaves the remaining flags
                // false, and characters past 168 are ignored.
                sTempValue = GetValue(xmlDoc, "/BackupWiz/OnlineCDP_Settings/hours");
                if (!string.IsNullOrEmpty(sTempValue))
                {
                    Hours = new bool[168];

                    var iCurCount = 0;
                    foreach (var sCurChar in sTempValue)
                    {
                        if (iCurCount >= 168)
                        {
                            break;
                        }

                        if (sCurChar == '1')
                        {
                            Hours[iCurCount] = true;
                        }

                        iCurCount++;
                    }
                }

                // TemporaryFilesLocation is read only from CDATA, matching SetCDataValue; a
                // plain-text value in the file would be ignored here.
                sTempValue = GetCDataValue(xmlDoc, "/BackupWiz/OnlineCDP_Settings/TemporaryFilesLocation");
                if (!string.IsNullOrEmpty(sTempValue))
                {
                    TempFolderPath = sTempValue;
                }

                // These paths are relative to the document and select the same nodes as
                // /BackupWiz/Types/Filter. Entries missing Value, FilterName or Param1 text are
                // skipped. File entries are accepted with FilterName TreeView_File or
                // TreeView_Folder, directories only with TreeView_Folder, and any other
                // combination is dropped without a log entry.
                var nExcludedNodes = xmlDoc.SelectNodes("BackupWiz/Types/Filter");
                if (nExcludedNodes != null)
                {
                    foreach (XmlNode nCurNode in nExcludedNodes)
                    {
                        try
                        {
                            var vltNode = nCurNode.SelectSingleNode("Value");
                            if (vltNode == null || string.IsNullOrEmpty(vltNode.InnerText))
                            {
                                continue;
                            }

                            var nameNode = nCurNode.SelectSingleNode("FilterName");
                            if (nameNode == null || string.IsNullOrEmpty(nameNode.InnerText))
                            {
                                continue;
                            }

                            var typeNode = nCurNode.SelectSingleNode("Param1");
                            if (typeNode == null || string.IsNullOrEmpty(typeNode.InnerText))
                            {
                                continue;
                            }

                            if ((nameNode.InnerText == "TreeView_File" || nameNode.InnerText == "TreeView_Folder") &&
                                typeNode.InnerText == "File")
                            {
                                // Creating a FileInfo or DirectoryInfo can throw on a malformed
                                // path; the catch below logs it and moves on to the next entry.
                                FolderInfo.Add(new FileInfo(vltNode.InnerText));
                            }
                            else if (nameNode.InnerText == "TreeView_Folder" &&
                                     typeNode.InnerText == "Directory")
                            {
                                FolderInfo.Add(new DirectoryInfo(vltNode.InnerText));
                            }
                        }
                        catch (Exception logException)
                        {
                            UILoger.Log("Error reading Online backup profile (Content): " +
                                        logException.Message);
                        }
                    }
                }

                // The list is replaced rather than added to, and each extension element with
                // non-empty text is added exactly as stored.
                ExcludedFileTypes = new List<string>();
                {
                    var exclusions = xmlDoc.SelectNodes("BackupWiz/Exclusions/vista/extension");
                    if (nExcludedNodes != null)
                    {
                        foreach (XmlNode nCurNode in exclusions)
                        {
                            try
                            {
                                if (!string.IsNullOrEmpty(nCurNode.InnerText))
                                {
                                    ExcludedFileTypes.Add(nCurNode.InnerText);
                                }
                            }
                            catch (Exception logException)
                            {
                                UILoger.Log("Error reading Online backup profile (Exclusions): " +
                                            logException.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception not caught per entry ends the rest of the load, so settings after
                // the failing step keep their defaults.
                UILoger.Log("Error in LoadExclusionInfo while retrieving profile information: " + e.Message);
            }
        }

        /// <summary>
        /// Uses the same path lookup as CreateNode, then replaces the element's contents with a
        /// single CDATA section, so characters such as &amp; in a path are stored unescaped; an
        /// empty value leaves the element empty.
        /// </summary>
        private void SetCDataValue(XmlDocument xmlDoc, XmlNode parentNode, string valueName, string value)
        {
            var xmlCurrNode = parentNode;
            var sNodePath = "/" + valueName;

            while (xmlCurrNode != null)
            {
                if (xmlCurrNode.Name != "#document")
                {
                    sNodePath = "/" + xmlCurrNode.Name + sNodePath;
                }

                xmlCurrNode = xmlCurrNode.ParentNode;
            }

            var newXmlNode = xmlDoc.SelectSingleNode(sNodePath);
            if (newXmlNode == null)
            {
                newXmlNode = xmlDoc.CreateNode(XmlNodeType.Element, valueName, xmlDoc.NamespaceURI);
                if (parentNode == null)
                {
                    xmlDoc.AppendChild(newXmlNode);
                }
                else
                {
                    parentNode.AppendChild(newXmlNode);
                }
            }

            newXmlNode.RemoveAll();
            if (!string.IsNullOrEmpty(value))
            {
                newXmlNode.AppendChild(xmlDoc.CreateCDataSection(value));
            }
        }

        /// <summary>
        /// Uses the same lookup-or-create as CreateNode; RemoveAll clears children and attributes
        /// before InnerText is set, so repeated saves overwrite the value instead of appending.
        /// Because the lookup takes the first match on the absolute path, only the first of any
        /// duplicated elements is updated.
        /// </summary>
        private void SetTextValue(XmlDocument xmlDoc, XmlNode parentNode, string valueName, string value)
        {
            var xmlCurrNode = parentNode;
            var sNodePath = "/" + valueName;

            while (xmlCurrNode != null)
            {
                if (xmlCurrNode.Name != "#document")
                {
                    sNodePath = "/" + xmlCurrNode.Name + sNodePath;
                }

                xmlCurrNode = xmlCurrNode.ParentNode;
            }

            var newXmlNode = xmlDoc.SelectSingleNode(sNodePath);
            if (newXmlNode == null)
            {
                newXmlNode = xmlDoc.CreateNode(XmlNodeType.Element, valueName, xmlDoc.NamespaceURI);
                if (parentNode == null)
                {
                    xmlDoc.AppendChild(newXmlNode);
                }
                else
                {
                    parentNode.AppendChild(newXmlNode);
                }
            }

            newXmlNode.RemoveAll();
            if (!string.IsNullOrEmpty(value))
            {
                newXmlNode.InnerText = value;
            }
        }
        #endregion
    }
}
