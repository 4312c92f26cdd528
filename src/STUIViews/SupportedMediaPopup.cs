namespace STUIViews
{
    /// <summary>
    /// Adds no members to ViewWindow; all of its behaviour is inherited.
    /// </summary>
    public class SupportedMediaPopup : ViewWindow
    {
    }
}
