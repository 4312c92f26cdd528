// Stand-in for the backup engine's system backup (STUICore.Backup.SystemBackup): written from what the program calls.
namespace STUICore.Backup.SystemBackup
{
    public class MoveInfo
    {
        public string SourcePath { get; set; }

        public string TargetPath { get; set; }
    }
}
