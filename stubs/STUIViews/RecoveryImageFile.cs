// A file listed in an archive: its original path.
namespace STUIViews
{
    public class RecoveryImageFile
    {
        public string ArchiveFileName { get; set; }
    }
}
