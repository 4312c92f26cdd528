/*
 * Contract through which view models show a message box and read the chosen button.
 */
namespace STUIMvvmCommon.Service
{
    using System.Windows;

    public interface IDialogService
    {
        MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon);
    }
}
