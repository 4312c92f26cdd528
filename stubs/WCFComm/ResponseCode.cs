// Working replacement for the product's WCFComm library, which is not available (WCFComm): the view model's answer to a restore engine's event.
namespace WCFComm
{
    public enum ResponseCode : byte
    {
        Continue,
        Abort,
        RetryWithAlternateTarget,
    }
}
