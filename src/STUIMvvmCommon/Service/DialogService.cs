/*
 * Translates a view model's dialog request into a WPF message box and back. The program's own
 * button value is mapped to a WPF button set, the box is shown modally, and the WPF result is
 * mapped back to the program's result enum. The icon passes through unchanged.
 */
namespace STUIMvvmCommon.Service
{
    using System.Windows;

    /// <summary>
    /// Shows the dialogs asked by the view models.
    /// </summary>
    public class DialogService : IDialogService
    {
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            System.Windows.MessageBoxButton buttons;
            switch (button)
            {
                case MessageBoxButton.OKCancel:
                    buttons = System.Windows.MessageBoxButton.OKCancel;
                    break;
                case MessageBoxButton.YesNo:
                    buttons = System.Windows.MessageBoxButton.YesNo;
                    break;
                case MessageBoxButton.YesNoCancel:
                    buttons = System.Windows.MessageBoxButton.YesNoCancel;
                    break;
                // OK has no case of its own, so it lands here with its alias Ok and any value
                // outside the four members, and gets a lone OK button.
                default:
                    buttons = System.Windows.MessageBoxButton.OK;
                    break;
            }

            switch (MessageBox.Show(messageBoxText, caption, buttons, icon))
            {
                case System.Windows.MessageBoxResult.OK:
                    return MessageBoxResult.OK;
                case System.Windows.MessageBoxResult.Cancel:
                    return MessageBoxResult.Cancel;
                case System.Windows.MessageBoxResult.Yes:
                    return MessageBoxResult.Yes;
                case System.Windows.MessageBoxResult.No:
                    return MessageBoxResult.No;
                // Any WPF result without a counterpart falls back to None. Close is never returned
                // by this method.
                default:
                    return MessageBoxResult.None;
            }
        }
    }
}
