// Raised by the restore engines when a restore has run to its end.
namespace STUIViews
{
    public class RestoreEndEventArgs
    {
    }
}
