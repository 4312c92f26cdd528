// Working replacement for the product's Microsoft library, which is not available (Microsoft.WindowsAPICodePack.Shell): written from what the program calls.
namespace Microsoft.WindowsAPICodePack.Shell
{
    public enum DisplayNameType
    {
        Default
    }
}
