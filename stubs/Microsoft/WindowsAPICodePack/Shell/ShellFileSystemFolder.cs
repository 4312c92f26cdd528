// Working replacement for the product's Microsoft library, which is not available (Microsoft.WindowsAPICodePack.Shell): written from what the program calls.
namespace Microsoft.WindowsAPICodePack.Shell
{
    // A folder of a Windows library.
    public class ShellFileSystemFolder
    {
        /// <summary>
        /// Settable here, unlike the Windows API Code Pack, where Path is read-only.
        /// </summary>
        public string Path { get; set; }
    }
}
