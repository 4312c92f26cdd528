// Working replacement for the product's STUICore library, which is not available (STUICore.Core): the kinds of files the profiles and exclusions name (pictures, audio, video, documents, e-mails, financial), by
// extension: one list for every stand-in that sorts files by kind.
namespace STUICore.Core
{
    internal static class FileCategories
    {
        public static readonly string[] Pictures = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".tif", ".tiff", ".raw" };

        public static readonly string[] Audio = { ".mp3", ".wav", ".wma", ".aac", ".flac", ".ogg", ".m4a" };

        public static readonly string[] Videos = { ".avi", ".mp4", ".mkv", ".wmv", ".mov", ".mpg", ".mpeg", ".m4v" };

        public static readonly string[] Documents = { ".doc", ".docx", ".xls", ".xlsx", ".ppt", ".pptx", ".pdf", ".txt", ".rtf", ".odt", ".ods" };

        public static readonly string[] Emails = { ".pst", ".ost", ".eml", ".msg", ".dbx" };

        public static readonly string[] Financial = { ".qdf", ".qbw", ".ofx", ".qfx", ".tax" };
    }
}
