namespace STUICore.Pulse
{
    public enum PulseStatus
    {
        KO = 0,
        OK = 1,
    }
}
