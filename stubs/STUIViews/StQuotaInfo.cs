// Working replacement for the product's STUIViews library, which is not available (STUIViews): written from what the program calls.
namespace STUIViews
{
    // The share of the system-backup drive, in percent, that recovery points may take.
    public class StQuotaInfo
    {
        public StQuotaInfo()
        {
        }

        public double AvailableSize { get; set; }
    }
}
