// Working replacement for the product's STUIViews library, which is not available (STUIViews): one saved version of a file in a backup.
namespace STUIViews
{
    using STCommonData.BackupManagement;

    public interface IFileVersion
    {
        IBackup Backup { get; }

        IFile File { get; set; }

        int Id { get; }

        object ModificationDateTime { get; }
    }
}
