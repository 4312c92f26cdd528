namespace WeldeVia.Implementation.Manage
{
    /// <summary>
    /// The tabs of the manage screen, in their order (ManageMainViewModel.SelectedFeatureIndex); Manage opens the first one
    /// </summary>
    public enum Features
    {
        Quota = 0,
        Delete = 1,
        Merge = 2,
        Archiving = 3,
        Cloud = 4,
        Manage = Quota,
        Archive = Archiving,
    }
}
