// The tabs of the Restore screen, in their order (RestoreMainViewModel.SelectedFeatureIndex).
namespace STUIViews
{
    public enum DataFeature
    {
        SystemRestore,
        DataRestore,
        AdrRestore,
        MyTorritixDownload,
    }
}
