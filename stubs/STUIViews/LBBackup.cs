// Working replacement for the product's STUIViews library, which is not available (STUIViews): a local backup (data-backup store, local CDP store, cloud store or a browsed archive).
namespace STUIViews
{
    public class LBBackup : IBackup
    {
        public string ArchiveName { get; set; }

        public string GUID { get; set; }

        public int Id { get; set; }

        public LBVolume TargetVolume { get; set; }

        public int Type { get; set; }
    }
}
