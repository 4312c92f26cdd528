namespace STUIViews.Upgrade
{
    /// <summary>
    /// Adds no members to ViewWindow; all of its behaviour is inherited.
    /// </summary>
    public class LocalUpgradePopup : ViewWindow
    {
    }
}
