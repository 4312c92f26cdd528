using STUIMvvmCommon.View;

namespace STUIViews.Common
{
    /// <summary>
    /// Adds no members to ViewBase; all of its behaviour is inherited.
    /// </summary>
    public class MediaDeviceSelection : ViewBase
    {
    }
}
