// Working replacement for the product's STUICore library, which is not available (STUICore.Core): the layout the stand-ins' backup stores share (data backup, local CDP, cloud store, and their indexes): a file
// is kept at "<store>\<its path without the colon>", "C:\Users\me\a.txt" -> "C\Users\me\a.txt".
namespace STUICore.Core
{
    using System.IO;

    internal static class StoreLayout
    {
        public static string RelativePath(string originalPath)
        {
            return originalPath.Replace(":", string.Empty).TrimStart('\\', '/');
        }

        // Inverse of RelativePath: a drive letter gets its colon back, a share its leading "\\".
        public static string OriginalPath(string relativePath)
        {
            if (Path.DirectorySeparatorChar == '\\')
            {
                return relativePath.Length > 1 && relativePath[1] == '\\' ? relativePath.Substring(0, 1) + ":" + relativePath.Substring(1) : "\\\\" + relativePath;
            }

            return "/" + relativePath;
        }
    }
}
