// Working replacement for the product's STUIViews library, which is not available (STUIViews): a backup as the index knows it: the archive its files come from (an index file, "LD_ST_CDP" or "ONLINE") and the volume that holds it.
namespace STUIViews
{
    public interface IBackup
    {
        string ArchiveName { get; set; }

        LBVolume TargetVolume { get; }
    }
}
