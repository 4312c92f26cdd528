// Working replacement for the product's STDataManagementLogic library, which is not available (STDataManagementLogic.ViewModels): the kind of a search result item (named by IndexContentViewModel only).
namespace STDataManagementLogic.ViewModels
{
    public enum SearchResultItemType
    {
        Folder,
        File,
        Version,
    }
}
