// The kind of a search result item (named by IndexContentViewModel only).
namespace STDataManagementLogic.ViewModels
{
    public enum SearchResultItemType
    {
        Folder,
        File,
        Version,
    }
}
