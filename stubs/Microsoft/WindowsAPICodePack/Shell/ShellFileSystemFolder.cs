namespace Microsoft.WindowsAPICodePack.Shell
{
    // A folder of a Windows library.
    public class ShellFileSystemFolder
    {
        public string Path { get; set; }
    }
}
