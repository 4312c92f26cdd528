// Working replacement for the product's STUICore library, which is not available (STUICore.Pulse): written from what the program calls.
namespace STUICore.Pulse
{
    public enum PulseStatus
    {
        KO = 0,
        OK = 1,
    }
}
