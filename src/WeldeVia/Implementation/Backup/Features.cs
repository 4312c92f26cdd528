namespace WeldeVia.Implementation.Backup
{
    /// <summary>
    /// The tabs of the backup screen, in their order (BackupMainViewModel.SelectedFeatureIndex)
    /// </summary>
    public enum Features
    {
        System = 0,
        Data = 1,
        Cloud = 2,
    }
}
