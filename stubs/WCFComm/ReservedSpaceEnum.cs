namespace WCFComm
{
    public enum ReservedSpaceEnum
    {
        EnoughSpace,
        NoReserveAvailable,
        NoReserveComputedForValue,
    }
}
