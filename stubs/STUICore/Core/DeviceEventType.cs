// Working replacement for the product's STUICore library, which is not available (STUICore.Core): what happened to a drive or a medium. The callers name the same two events in several ways
// (the Windows notification names and the device-manager names), so the aliases share one value.
namespace STUICore.Core
{
    public enum DeviceEventType
    {
        Added = 1,
        Arrival = Added,
        Connected = Added,
        DEVICE_ADDED = Added,
        Insert = Added,
        Insertion = Added,
        DevNodesChanged = Added,
        Removed = 2,
        Removal = Removed,
        DEVICE_REMOVED = Removed,
        DevNodeRemoved = Removed,
        DeviceRemovalComplete = Removed,
    }
}
