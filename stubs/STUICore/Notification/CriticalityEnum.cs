// Working replacement for the product's STUICore library, which is not available (STUICore.Notification): written from what the program calls.
namespace STUICore.Notification
{
    /// <summary>
    /// How important a notification is (the notification screen can sort by it, most critical first).
    /// </summary>
    public enum CriticalityEnum
    {
        Low = 0,
        Medium = 1,
        High = 2,
    }
}
