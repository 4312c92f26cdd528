// Working replacement for the product's ShellLib library, which is not available (ShellLib): written from what the program calls.
namespace ShellLib
{
    // The place of the folder dialog where a filter of the shown drives is set.
    public interface IFolderFilterSite
    {
        void SetFilter(StfFilter filter);
    }
}
