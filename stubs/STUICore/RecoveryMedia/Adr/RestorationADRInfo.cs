using STUIViews;

namespace STUICore.RecoveryMedia.Adr
{
    // Activity log entry of an application or driver reinstallation.
    public class RestorationADRInfo : LogInfo
    {
    }
}
