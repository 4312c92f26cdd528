// Working replacement for the product's STUIViews library, which is not available (STUIViews): a saved version of a file: BackupPath is where the saved copy lies (empty for a browsed archive, where the
// archive's index file tells it).
namespace STUIViews
{
    using STCommonData.BackupManagement;

    public class LBFileVersion : IFileVersion
    {
        public IBackup Backup { get; set; }

        public IFile File { get; set; }

        public int Id { get; set; }

        public object ModificationDateTime { get; set; }

        public string BackupPath { get; set; }
    }
}
