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
