using STUIMvvmCommon.View;

namespace STUIViews.DiskMaster
{
    /// <summary>
    /// Adds no members to ViewBase; all of its behaviour is inherited.
    /// </summary>
    public class RescueMediaMain : ViewBase
    {
    }
}
