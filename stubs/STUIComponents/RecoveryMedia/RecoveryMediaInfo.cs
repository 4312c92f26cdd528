// Working replacement for the product's STUIComponents library, which is not available (STUIComponents.RecoveryMedia): written from what the program calls.
using STUICore.RecoveryMedia;
using STUIViews;

namespace STUIComponents.RecoveryMedia
{
    // Activity log entry of a recovery media creation.
    public class RecoveryMediaInfo : LogInfo
    {
        public bool IsUSB { get; set; }

        public MediaType MediaType { get; set; }

        public int NbMedia { get; set; }
    }
}
