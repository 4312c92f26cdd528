// The view model's answer to a restore engine's event.
namespace WCFComm
{
    public enum ResponseCode : byte
    {
        Continue,
        Abort,
        RetryWithAlternateTarget,
    }
}
