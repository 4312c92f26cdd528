namespace STUICore.RecoveryMedia.Adr
{
    // An application, driver or utility of the recovery partition that can be reinstalled, by its index in the list.
    public class RecoveryItem
    {
        public int Index { get; set; }
    }
}
