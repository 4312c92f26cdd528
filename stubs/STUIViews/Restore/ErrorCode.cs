// Result of an application / driver / utility installation.
namespace STUIViews.Restore
{
    public enum ErrorCode
    {
        Success,
        Error,
    }
}
