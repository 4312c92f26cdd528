/*
 * Adds no members; a screen type deriving from ViewBase.
 */
using STUIMvvmCommon.View;

namespace STUIViews.Backup.CDP
{
    public class CDPMigrationProcessView : ViewBase
    {
    }
}
