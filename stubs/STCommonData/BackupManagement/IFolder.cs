// Working replacement for the product's STCommonData library, which is not available (STCommonData.BackupManagement): written from what the program calls.
namespace STCommonData.BackupManagement
{
    public interface IFolder
    {
        string FullPath { get; set; }

        string Name { get; set; }
    }
}
