// Working replacement for the product's STUIViews library, which is not available (STUIViews.Restore): result of an application / driver / utility installation.
namespace STUIViews.Restore
{
    public enum ErrorCode
    {
        Success,
        Error,
    }
}
