namespace STUIViews.Manage
{
    public enum ManageTargetType
    {
        /// <summary>
        /// This is the only value, so it is also the default (0).
        /// </summary>
        OLBackup,
    }
}
