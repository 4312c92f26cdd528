// Working replacement for the product's restore engines' types, which are not available (STUIMvvmCommon.ViewModel): which versions a restore writes: ByDate the newest version of each file, SelectedVersion each chosen version,
// AllWithConflict every chosen version, an existing file being kept and the restored copy renamed with its date,
// Default as ByDate.
namespace STUIMvvmCommon.ViewModel
{
    public enum RestorationTypeEnum
    {
        ByDate,
        AllWithConflict,
        SelectedVersion,
        Default,
    }
}
