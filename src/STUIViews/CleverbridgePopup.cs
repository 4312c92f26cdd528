namespace STUICore.Core
{
    /// <summary>
    /// Declared in STUICore.Core, although the file sits with STUIViews and derives from
    /// STUIViews.ViewWindow.
    /// </summary>
    public class CleverbridgePopup : STUIViews.ViewWindow
    {
    }
}
