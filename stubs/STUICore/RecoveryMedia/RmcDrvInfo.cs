// Working replacement for the product's STUICore library, which is not available (STUICore.RecoveryMedia): written from what the program calls.
using System.ComponentModel;
using STUICore.Core;

namespace STUICore.RecoveryMedia
{
    // A drive that can receive recovery media (USB drive or optical drive) and what the medium in it allows.
    public class RmcDrvInfo : DrvInfo, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string DriveName { get; set; }

        // In MB, as the drive lists give it.
        public long Capacity { get; set; }

        public int DeviceIndex { get; set; }

        public MediaType MediaType { get; set; }

        public MediaStatus MediaStatus { get; set; }

        public bool MediaAllowed { get; set; }

        public int TotalMedia { get; set; }

        public void NotifyProperties()
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(string.Empty));
            }
        }
    }
}
