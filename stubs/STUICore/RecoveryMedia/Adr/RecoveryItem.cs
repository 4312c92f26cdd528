// Working replacement for the product's STUICore library, which is not available (STUICore.RecoveryMedia.Adr): written from what the program calls.
namespace STUICore.RecoveryMedia.Adr
{
    // An application, driver or utility of the recovery partition that can be reinstalled, by its index in the list.
    public class RecoveryItem
    {
        public int Index { get; set; }
    }
}
