// Working replacement for the product's STUIViews library, which is not available (STUIViews): raised by the restore engines when a restore has run to its end.
namespace STUIViews
{
    public class RestoreEndEventArgs
    {
    }
}
