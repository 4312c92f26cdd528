// Working replacement for the product's WCFComm library, which is not available (WCFComm): written from what the program calls.
namespace WCFComm
{
    public enum ReservedSpaceEnum
    {
        EnoughSpace,
        NoReserveAvailable,
        NoReserveComputedForValue,
    }
}
