using STUIViews;

namespace STUIComponents.RescueDisk
{
    /// Activity-log record of a rescue-disk creation.
    public class RescueDiskCreationInfo : LogInfo
    {
    }
}
