// Working replacement for the product's STUICore library, which is not available (STUICore.DashBoard): written from what the program calls.
using System;

namespace STUICore.DashBoard
{
    /// <summary>
    /// The dashboard: dates of the last backups and media, their counts and the protection index,
    /// kept by DashBoardInfoHandler.
    /// </summary>
    public class DashBoardInfo
    {
        public DateTime AdrMedia { get; set; }
        public DateTime AdrUsb { get; set; }
        public DateTime? CloudDataBackup { get; set; }
        public DateTime? DataBackup { get; set; }
        public DateTime? Fsb { get; set; }
        public object FsbLocation { get; set; }
        public int? NbRmcMedia { get; set; }
        public int? NbRmcUsb { get; set; }
        public int NbSuccessfulCloudDataBackup { get; set; }
        public DateTime OsMedia { get; set; }
        public DateTime OsMediaUsb { get; set; }
        public int ProtectionIndex { get; set; }
        public DateTime RescueDisk { get; set; }
        public DateTime RmcMedia { get; set; }
        public DateTime RmcUsb { get; set; }
        public DateTime Upgrade { get; set; }
    }
}
