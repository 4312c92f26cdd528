// Working replacement for the product's STUIViews library, which is not available (STUIViews): written from what the program calls.
namespace STUIViews
{
    /// <summary>
    /// What the system backups leave out: pictures, audio, video, and files larger than Size (MB) when IsSize
    /// </summary>
    public class ExclusionInfo
    {
        public bool IsPictures { get; set; }

        public bool IsAudios { get; set; }

        public bool IsVideos { get; set; }

        public bool IsSize { get; set; }

        public long Size { get; set; }
    }
}
