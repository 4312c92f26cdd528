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
