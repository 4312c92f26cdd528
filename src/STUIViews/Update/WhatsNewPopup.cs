namespace STUIViews.Update
{
    /// <summary>
    /// Adds no members to ViewWindow; all of its behaviour is inherited.
    /// </summary>
    public class WhatsNewPopup : ViewWindow
    {
    }
}
