namespace STCommonData.BackupManagement
{
    public interface IFolder
    {
        string FullPath { get; set; }

        string Name { get; set; }
    }
}
