namespace STUICore.Core
{
    public enum ProtectionIndexType
    {
        Adr,
        Cdp,
        CloudActivation,
        FsbLocation,
        FsbSchedule,
        OsMedia,
        RescueDisk,
        Rmc,
        Upgrade,
    }
}
