// Working replacement for the product's STUICore library, which is not available (STUICore.RecoveryMedia.Adr): written from what the program calls.
using System.Linq;
using STUIComponents.RecoveryMedia;

namespace STUICore.RecoveryMedia.Adr
{
    // Disk space taken by the applications and drivers already archived to media (the space a recovery frees).
    public class AdrHandler
    {
        public AdrHandler(DeviceType deviceType)
        {
        }

        // In MB.
        public long GetContentSize()
        {
            return (AdrArchiveCountManagement.GetAdrArchivingInfos().GetOverArchiveLimitItems()
                .Sum(i => RecoveryPartition.GetSize(AdrArchiveCountManagement.GetFolder(i))) + (1 << 20) - 1) >> 20;
        }
    }
}
