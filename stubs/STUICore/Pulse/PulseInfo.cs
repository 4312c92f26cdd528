// Working replacement for the product's STUICore library, which is not available (STUICore.Pulse): written from what the program calls.
using System;

namespace STUICore.Pulse
{
    /// <summary>
    /// The Pulse information: the state of the protection (last and next backups, their results and sizes,
    /// media created, space remaining...), kept by PulseXmlManager.
    /// </summary>
    public class PulseInfo
    {
        public enum State
        {
            FAILED = 0,
            SUCCEEDED = 1,
        }

        public DateTime AdrMedia { get; set; }
        public DateTime AdrUsb { get; set; }
        public object CdpVersionCount { get; set; }
        public int CloudCdpVersionCount { get; set; }
        public long CloudNbDocs { get; set; }
        public long CloudNbFiles { get; set; }
        public long CloudNbMovies { get; set; }
        public long CloudNbMusics { get; set; }
        public long CloudNbPictures { get; set; }
        public long CloudSize { get; set; }
        public long CloudStatus { get; set; }
        public long FfbNbDocs { get; set; }
        public long FfbNbFiles { get; set; }
        public long FfbNbMovies { get; set; }
        public long FfbNbMusics { get; set; }
        public long FfbNbPictures { get; set; }
        public long FfbSize { get; set; }
        public long FfbStatus { get; set; }
        public long FsbLocation { get; set; }
        public int FsbSize { get; set; }
        public int FsbStatus { get; set; }
        public bool IsCdpActivated { get; set; }
        public bool IsCloudActivated { get; set; }
        public bool IsCloudCdpActivated { get; set; }
        public DateTime LastCloud { get; set; }
        public DateTime LastFfb { get; set; }
        public DateTime LastFsb { get; set; }
        public int? NbRmcMedia { get; set; }
        public int? NbRmcUsb { get; set; }
        public DateTime? NextCloud { get; set; }
        public int NextCloudType { get; set; }
        public DateTime? NextFfb { get; set; }
        public long NextFfbType { get; set; }
        public DateTime? NextFsb { get; set; }
        public long NextFsbType { get; set; }
        public DateTime OsMedia { get; set; }
        public DateTime OsMediaUsb { get; set; }
        public int ProtectionIndex { get; set; }
        public DateTime RescueDisk { get; set; }
        public DateTime RmcMedia { get; set; }
        public DateTime RmcUsb { get; set; }
        public long SpaceRemaining { get; set; }
        public decimal SpaceRemainingCloud { get; set; }
        public long SpaceRemainingFfb { get; set; }
        public DateTime Upgrade { get; set; }
    }
}
