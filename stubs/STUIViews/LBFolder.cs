// Working replacement for the product's STUIViews library, which is not available (STUIViews): a folder known by the index.
namespace STUIViews
{
    using STCommonData.BackupManagement;

    public class LBFolder : IFolder
    {
        public string FullPath { get; set; }

        public string Name { get; set; }
    }
}
