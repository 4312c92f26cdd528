// Stand-in for the online backup Windows service and the online backup server it sends to: "backing up to the
// cloud" copies the files of the cloud profile's selection (CloudProfileInfo.ListFiles, minus the excluded
// extensions) to DataFolder.Combine("CloudStore") + \<path of the file without the colon>, reporting progress.
// The end code comes from the input: not signed in or expired, server unreachable (the context's OLServerURL does not answer),
// server in maintenance, or the account's storage exceeded (OL_B_SERVER_IS_FULL).
// While the service is started it also runs the continuous cloud backup (the OnlineCDP Backup.exe): when the registry
// value OnlineCDPEnabled is True and an account is signed in, every 5 seconds (and at once on NotifySettingsUpdate) it
// copies the changed files of the continuous selection (CloudProfileInfo.FolderInfo) to the same store, except in the
// profile's block-out hours (hours[24 * day of week from Sunday + hour]) and within the account's storage.
namespace STOLIndexManagement
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using CloudAccountService;
    using STCommonData.Context;
    using STUICore.Backup.Cloud;
    using STUICore.Backup.Common;
    using STUICore.Core;
    using WCFComm;

    public class OLBackupServiceManager
    {
        private static enumOnlineBackupServiceState state;

        private static volatile bool stopRequested;

        private static readonly object Sync = new object();

        private static Timer continuous;

        public delegate void BackupHandler(KD_last_status_code statusCode);

        public delegate void GetStepHandler(string step);

        public delegate void ReportFileProgessInfoHandler(int progression, string file, TimeSpan timeLeft);

        public delegate void ReportProgessInfoHandler(int progression, TimeSpan timeLeft);

        public event BackupHandler OnBackupEnd;

        public event ReportFileProgessInfoHandler OnNotifyFileProgressInfo;

        public event ReportProgessInfoHandler OnNotifyProgressInfo;

        public event GetStepHandler OnStepChanged;

        public enumOnlineBackupServiceState ServiceState
        {
            get { return state; }
        }

        public static string StoreFolder
        {
            get { return DataFolder.Combine("CloudStore"); }
        }

        /// <summary>
        /// Where the cloud store keeps a file or folder of this machine: CloudStore\<path without the colon>
        /// </summary>
        public static string StorePath(string path)
        {
            if (string.IsNullOrEmpty(path) || path.StartsWith(StoreFolder, StringComparison.OrdinalIgnoreCase))
            {
                return path;
            }

            return Path.Combine(StoreFolder, StoreLayout.RelativePath(path));
        }

        /// <summary>
        /// Bytes kept in the cloud store
        /// </summary>
        public static long StoreSize()
        {
            return Directory.Exists(StoreFolder) ? new DirectoryInfo(StoreFolder).GetFiles("*", SearchOption.AllDirectories).Sum(f => f.Length) : 0;
        }

        public void StartService()
        {
            stopRequested = false;
            state = enumOnlineBackupServiceState.OL_BK_SERVICE_STATE_STARTED;
            lock (Sync)
            {
                if (continuous == null)
                {
                    continuous = new Timer(o => Protect(), null, 0, Timeout.Infinite);
                }
            }
        }

        public void StopService()
        {
            stopRequested = true;
            state = enumOnlineBackupServiceState.OL_BK_SERVICE_STATE_STOPPED;
            lock (Sync)
            {
                if (continuous != null)
                {
                    continuous.Dispose();
                    continuous = null;
                }
            }
        }

        /// <summary>
        /// The settings changed: the service (a Windows service that runs with the product) is started if it was not,
        /// and a continuous pass runs now with the saved profile.
        /// </summary>
        public void NotifySettingsUpdate()
        {
            lock (Sync)
            {
                if (continuous != null)
                {
                    continuous.Change(0, Timeout.Infinite);
                    return;
                }
            }

            this.StartService();
        }

        /// <summary>
        /// Starts the backup of the cloud profile's selection in the background; false if the service is not started
        /// </summary>
        public bool StartBackupNow()
        {
            if (state != enumOnlineBackupServiceState.OL_BK_SERVICE_STATE_STARTED)
            {
                return false;
            }

            // the service takes the job after it has answered: the caller stores the answer before the end can come
            new Thread(() => { Thread.Sleep(500); this.Raise(this.Backup()); }) { IsBackground = true }.Start();
            return true;
        }

        /// <summary>
        /// Tests the proxy: it must accept a connection and tunnel (CONNECT) to the online backup server
        /// </summary>
        public bool CheckProxySettings(string host, uint port, string user, string password, string serverUrl, int serverPort)
        {
            Uri server;
            if (string.IsNullOrWhiteSpace(host) || port == 0 || !Uri.TryCreate(serverUrl, UriKind.Absolute, out server))
            {
                return false;
            }

            try
            {
                using (var client = new TcpClient())
                {
                    if (!client.ConnectAsync(host, (int)port).Wait(3000))
                    {
                        return false;
                    }

                    var stream = client.GetStream();
                    stream.ReadTimeout = 3000;
                    string request = "CONNECT " + server.Host + ":" + serverPort + " HTTP/1.1\r\nHost: " + server.Host + ":" + serverPort + "\r\n";
                    if (!string.IsNullOrEmpty(user))
                    {
                        request += "Proxy-Authorization: Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)) + "\r\n";
                    }

                    byte[] bytes = Encoding.ASCII.GetBytes(request + "\r\n");
                    stream.Write(bytes, 0, bytes.Length);
                    var buffer = new byte[256];
                    int read = stream.Read(buffer, 0, buffer.Length);
                    string[] statusLine = Encoding.ASCII.GetString(buffer, 0, read).Split(' ');
                    return statusLine.Length > 1 && statusLine[1] == "200";
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool ServerAnswers(string serverUrl)
        {
            Uri server;
            if (!Uri.TryCreate(serverUrl, UriKind.Absolute, out server))
            {
                return false;
            }

            try
            {
                using (var client = new TcpClient())
                {
                    return client.ConnectAsync(server.Host, server.Port).Wait(3000) && client.Connected;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string Context(string key)
        {
            string value = null;
            if (WorkContext.Instance != null && WorkContext.Instance.ContextSettings != null)
            {
                WorkContext.Instance.ContextSettings.TryGetValue(key, out value);
            }

            return value;
        }

        private KD_last_status_code Backup()
        {
            var account = CloudAccountStore.SignIn(Context("OLLogin"), Context("OLPassword"));
            if (account == null || (account.StorageSize > 0 && account.ExpireTime < DateTime.Now))
            {
                return KD_last_status_code.OL_B_CLIENT_NOT_AUTHENTICATED_OR_REVIVABLE;
            }

            if (!ServerAnswers(Context("OLServerURL") ?? System.Configuration.ConfigurationManager.AppSettings["OnlineBackupDefaultServerURL"]))
            {
                return KD_last_status_code.OL_B_NETWORK_ERROR;
            }

            return this.Send(CloudProfileManagement.LoadProfileInfo().ListFiles, account.StorageSize);
        }

        /// <summary>
        /// A pass of the continuous cloud backup
        /// </summary>
        private static void Protect()
        {
            try
            {
                bool enabled;
                bool.TryParse(RegistryHelper.ReadInRegistryDataSafe("OnlineCDPEnabled"), out enabled);
                var profile = CloudProfileManagement.LoadProfileInfo();
                DateTime now = DateTime.Now;
                int hour = (24 * (int)now.DayOfWeek) + now.Hour;
                if (enabled && CloudProfileManagement.InitContext() && !(hour < profile.hours.Length && profile.hours[hour]))
                {
                    var account = CloudAccountStore.SignIn(Context("OLLogin"), Context("OLPassword"));
                    if (account != null && (account.StorageSize == 0 || account.ExpireTime >= now))
                    {
                        new OLBackupServiceManager().Send(profile.FolderInfo, account.StorageSize);
                    }
                }
            }
            catch (Exception)
            {
                // a file in use or gone: sent at a next pass
            }

            lock (Sync)
            {
                if (continuous != null)
                {
                    continuous.Change(TimeSpan.FromSeconds(5), TimeSpan.FromMilliseconds(-1));
                }
            }
        }

        /// <summary>
        /// Copies the changed files of the selection, minus the excluded extensions, to the store
        /// </summary>
        private KD_last_status_code Send(List<FileSystemInfo> selection, long storageSize)
        {
            var excluded = CLoudExcludeInfo.GetExcludeInfo().ListExcludedExtensions;
            var files = ProfileSelection.Files(selection).Where(f => !excluded.Any(e => string.Equals(e.TrimStart('.'), f.Extension.TrimStart('.'), StringComparison.OrdinalIgnoreCase))).ToList();
            this.Step("Backup");
            long used = StoreSize();
            DateTime start = DateTime.Now;
            for (int i = 0; i < files.Count; i++)
            {
                if (stopRequested)
                {
                    return KD_last_status_code.OL_B_USER_CANCELLED;
                }

                string target = StorePath(files[i].FullName);
                var existing = new FileInfo(target);
                long added = files[i].Length - (existing.Exists ? existing.Length : 0);
                if (used + added > storageSize)
                {
                    return KD_last_status_code.OL_B_SERVER_IS_FULL;
                }

                if (!existing.Exists || existing.Length != files[i].Length || existing.LastWriteTimeUtc != files[i].LastWriteTimeUtc)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    files[i].CopyTo(target, true);
                    File.SetLastWriteTimeUtc(target, files[i].LastWriteTimeUtc);
                    used += added;
                }

                var elapsed = DateTime.Now - start;
                var left = TimeSpan.FromTicks(elapsed.Ticks * (files.Count - i - 1) / (i + 1));
                if (this.OnNotifyFileProgressInfo != null)
                {
                    this.OnNotifyFileProgressInfo(100, files[i].FullName, left);
                }

                if (this.OnNotifyProgressInfo != null)
                {
                    this.OnNotifyProgressInfo((i + 1) * 100 / files.Count, left);
                }
            }

            return KD_last_status_code.OL_B_SUCCESS;
        }

        private void Step(string step)
        {
            if (this.OnStepChanged != null)
            {
                this.OnStepChanged(step);
            }
        }

        private void Raise(KD_last_status_code code)
        {
            if (this.OnBackupEnd != null)
            {
                this.OnBackupEnd(code);
            }
        }
    }
}
