// Working replacement for the product's STUIViews library, which is not available (STUIViews): raised by the restore engines when the number of files to restore is known.
namespace STUIViews
{
    public class ExtractionRangeChangedEventArgs
    {
        public int Range { get; set; }
    }
}
