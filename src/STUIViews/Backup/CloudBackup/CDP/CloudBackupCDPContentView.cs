/*
 * Adds no members; a screen type deriving from ViewBase.
 */
using STUIMvvmCommon.View;

namespace STUIViews.Backup.CloudBackup.CDP
{
    public class CloudBackupCDPContentView : ViewBase
    {
    }
}
