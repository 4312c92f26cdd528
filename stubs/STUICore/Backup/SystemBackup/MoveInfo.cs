namespace STUICore.Backup.SystemBackup
{
    public class MoveInfo
    {
        public string SourcePath { get; set; }

        public string TargetPath { get; set; }
    }
}
