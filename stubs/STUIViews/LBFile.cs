// Working replacement for the product's STUIViews library, which is not available (STUIViews): a file known by the index.
namespace STUIViews
{
    using STCommonData.BackupManagement;

    public class LBFile : IFile
    {
        public string Extension { get; set; }

        public MachineInfo Machine { get; set; }

        public string Name { get; set; }

        public IFolder ParentFolder { get; set; }
    }
}
