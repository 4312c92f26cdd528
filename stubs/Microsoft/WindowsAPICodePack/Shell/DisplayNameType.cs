namespace Microsoft.WindowsAPICodePack.Shell
{
    public enum DisplayNameType
    {
        Default
    }
}
