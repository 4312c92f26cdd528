namespace STUIMvvmCommon.UI
{
    using System.Windows;

    /// <summary>
    /// View model of a top-level window: its window and default sizes.
    /// </summary>
    public interface IMainWindowViewModel
    {
        double DefaultMainWindowHeight { get; }

        double DefaultMainWindowMinHeight { get; }

        double DefaultMainWindowMinWidth { get; }

        double DefaultMainWindowWidth { get; }

        bool IsDscSize { get; }

        Window MainWindow { get; set; }
    }
}
