// Result of deleting files from the cloud store (OLAccountManager.OnDeleteEnd).
namespace STUIViews
{
    public enum DeleteReasonCodeError
    {
        NoError,
        ErrorInList,
        ErrorNotFound,
        ErrorProcess,
    }
}
