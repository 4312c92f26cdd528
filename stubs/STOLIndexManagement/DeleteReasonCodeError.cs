// Stand-in for the online backup engine (STOLIndexManagement): result of deleting files from the cloud store, as the online backup engine reports it (OLAccountManager.OnDeleteEnd).
namespace STOLIndexManagement
{
    public enum DeleteReasonCodeError
    {
        NoError,
        ErrorInList,
        ErrorNotFound,
        ErrorProcess,
    }
}
