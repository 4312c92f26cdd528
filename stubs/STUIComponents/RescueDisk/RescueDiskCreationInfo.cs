// Working replacement for the product's STUIComponents library, which is not available (STUIComponents.RescueDisk): written from what the program calls.
using STUIViews;

namespace STUIComponents.RescueDisk
{
    /// Activity-log record of a rescue-disk creation.
    public class RescueDiskCreationInfo : LogInfo
    {
    }
}
