// Working replacement for the product's STUIComponents library, which is not available (STUIComponents.Upgrade): written from what the program calls.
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
