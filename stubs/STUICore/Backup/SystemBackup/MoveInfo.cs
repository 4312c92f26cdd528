// Working replacement for the product's STUICore library, which is not available (STUICore.Backup.SystemBackup): written from what the program calls.
namespace STUICore.Backup.SystemBackup
{
    public class MoveInfo
    {
        public string SourcePath { get; set; }

        public string TargetPath { get; set; }
    }
}
