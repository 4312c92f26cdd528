// Working replacement for the product's STUICore library, which is not available (STUICore.Pulse): written from what the program calls.
using System;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using STUICore.ActivityLog;
using STUICore.Core;
using STUICore.DashBoard;

namespace STUICore.Pulse
{
    /// <summary>
    /// Keeps the Pulse information in the file Pulse.xml of the data folder.
    /// </summary>
    public class PulseXmlManager
    {
        public const string FileName = "Pulse.xml";

        private static readonly object Sync = new object();

        private static PulseXmlManager instance;

        private readonly string path;

        private PulseXmlManager(string path)
        {
            this.path = path;
            this.PulseInfo = new PulseInfo();
            if (File.Exists(path))
            {
                RecordXml.Read(XDocument.Load(path).Root, this.PulseInfo);
            }
        }

        public PulseInfo PulseInfo { get; private set; }

        /// <summary>
        /// Gets the manager of the Pulse file of the current data folder.
        /// </summary>
        public static PulseXmlManager GetInstance()
        {
            lock (Sync)
            {
                var path = DataFolder.Combine(FileName);
                if (instance == null || instance.path != path)
                {
                    instance = new PulseXmlManager(path);
                }

                return instance;
            }
        }

        public void SavePulseInfo()
        {
            lock (Sync)
            {
                RecordXml.Write("Pulse", this.PulseInfo).Save(this.path);
            }
        }

        /// <summary>
        /// Moves the dashboard's information into the Pulse file where Pulse has none yet
        /// (e.g. the dates of the backups and media made before Pulse existed).
        /// </summary>
        public void MigrateDbrDashboardToPulse()
        {
            var dashBoard = DashBoardInfoHandler.GetDashBoardInfo();
            var pulse = this.PulseInfo;
            pulse.AdrMedia = Keep(pulse.AdrMedia, dashBoard.AdrMedia);
            pulse.AdrUsb = Keep(pulse.AdrUsb, dashBoard.AdrUsb);
            pulse.OsMedia = Keep(pulse.OsMedia, dashBoard.OsMedia);
            pulse.OsMediaUsb = Keep(pulse.OsMediaUsb, dashBoard.OsMediaUsb);
            pulse.RescueDisk = Keep(pulse.RescueDisk, dashBoard.RescueDisk);
            pulse.RmcMedia = Keep(pulse.RmcMedia, dashBoard.RmcMedia);
            pulse.RmcUsb = Keep(pulse.RmcUsb, dashBoard.RmcUsb);
            pulse.Upgrade = Keep(pulse.Upgrade, dashBoard.Upgrade);
            pulse.LastFsb = Keep(pulse.LastFsb, dashBoard.Fsb ?? default(DateTime));
            pulse.LastFfb = Keep(pulse.LastFfb, dashBoard.DataBackup ?? default(DateTime));
            pulse.LastCloud = Keep(pulse.LastCloud, dashBoard.CloudDataBackup ?? default(DateTime));
            pulse.NbRmcMedia = pulse.NbRmcMedia ?? dashBoard.NbRmcMedia;
            pulse.NbRmcUsb = pulse.NbRmcUsb ?? dashBoard.NbRmcUsb;
            pulse.ProtectionIndex = pulse.ProtectionIndex != 0 ? pulse.ProtectionIndex : dashBoard.ProtectionIndex;

            long fsbLocation;
            if (pulse.FsbLocation == 0
                && long.TryParse(Convert.ToString(dashBoard.FsbLocation, CultureInfo.InvariantCulture), out fsbLocation))
            {
                pulse.FsbLocation = fsbLocation;
            }

            this.SavePulseInfo();
        }

        private static DateTime Keep(DateTime pulseValue, DateTime dashBoardValue)
        {
            return pulseValue != default(DateTime) ? pulseValue : dashBoardValue;
        }
    }
}
