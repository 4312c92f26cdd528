// Stand-in for the licence server (STUIComponents.Upgrade): written from what the program calls.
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
