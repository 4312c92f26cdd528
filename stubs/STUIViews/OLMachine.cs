// Working replacement for the product's STUIViews library, which is not available (STUIViews): a machine bound to a cloud account, as the online backup engine lists it (OLCoreMapper.GetMachinesEx,
// OLAccountManager.DoMigrationAccount).
namespace STUIViews
{
    public class OLMachine
    {
        public int Archive { get; set; }

        public string LicenseCode { get; set; }

        public string MachineAuth { get; set; }
    }
}
