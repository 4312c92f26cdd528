// Stand-in for the backup engine's system backup (STUICore.Backup.SystemBackup): the last move of the system-backup chain, as LocalBackupHandler.MoveFsb recorded it.
namespace STUICore.Backup.SystemBackup
{
    public static class MoveManagement
    {
        public static MoveInfo LoadMoveInfos()
        {
            return new MoveInfo { SourcePath = UserCfgTool.Get("MoveSource"), TargetPath = UserCfgTool.Get("MoveTarget") };
        }
    }
}
