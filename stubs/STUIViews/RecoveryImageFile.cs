// Working replacement for the product's STUIViews library, which is not available (STUIViews): a file listed in an archive: its original path.
namespace STUIViews
{
    public class RecoveryImageFile
    {
        public string ArchiveFileName { get; set; }
    }
}
