// Stand-in for the burner and USB writer (STUIComponents.RecoveryMedia): written from what the program calls.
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
