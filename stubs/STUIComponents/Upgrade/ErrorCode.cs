namespace STUIComponents.Upgrade
{
    // Answer of the licence server to a Premium key.
    public enum ErrorCode
    {
        Success,
        InvalidKey,
        KeyRefused
    }
}
