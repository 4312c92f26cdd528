// Working replacement for the product's STUIViews library, which is not available (STUIViews): raised by the restore engines for a file that cannot be restored. ErrorCode: "206" target path too long,
// "666" saved copy (archive) not found, "5" other error. The view model answers in ResponseCode.
namespace STUIViews
{
    public class RestoreErrorEventArgs
    {
        public string ArchiveTargetFileName { get; set; }

        public string ErrorCode { get; set; }

        public string ErrorMessage { get; set; }

        public byte ResponseCode { get; set; }

        public string RestoreTargetFileName { get; set; }
    }
}
