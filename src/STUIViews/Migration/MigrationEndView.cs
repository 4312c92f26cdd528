using STUIMvvmCommon.View;

namespace STUIViews.Migration
{
    /// <summary>
    /// Adds no members to ViewBase; all of its behaviour is inherited.
    /// </summary>
    public class MigrationEndView : ViewBase
    {
    }
}
