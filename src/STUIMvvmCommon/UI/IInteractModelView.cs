namespace STUIMvvmCommon.UI
{
    using System.Windows;

    /// <summary>
    /// A main view model whose components can be hidden while an unattended process runs.
    /// </summary>
    public interface IInteractModelView
    {
        Visibility VisibleComponent { get; set; }
    }
}
