// Working replacement for the product's STUICore library, which is not available (STUICore.RecoveryMedia.Adr): written from what the program calls.
using STUIViews;

namespace STUICore.RecoveryMedia.Adr
{
    // Activity log entry of an application or driver reinstallation.
    public class RestorationADRInfo : LogInfo
    {
    }
}
