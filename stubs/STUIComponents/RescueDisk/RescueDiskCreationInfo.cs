// Stand-in for the rescue-disk engine (STUIComponents.RescueDisk): written from what the program calls.
using STUIViews;

namespace STUIComponents.RescueDisk
{
    // Activity-log record of a rescue-disk creation.
    public class RescueDiskCreationInfo : LogInfo
    {
    }
}
