// Working replacement for the product's STCommonData library, which is not available (STCommonData.BackupManagement): written from what the program calls.
namespace STCommonData.BackupManagement
{
    public interface IFile
    {
        string Extension { get; set; }

        MachineInfo Machine { get; }

        string Name { get; set; }

        IFolder ParentFolder { get; set; }
    }
}
