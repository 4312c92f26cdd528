/*
 * Hosts the program's main window and its message popups. MainWindowView keeps the last window
 * built in a static field, which the static MainWindow class hands out, and gives its DataContext
 * view model a reference to itself. Every screen sits in Placeholder, which LayOut wraps with the
 * view model's menu. A popup dims and disables Placeholder, is shown without blocking, and on
 * closing restores Placeholder and passes the result to the caller's callback. Closing the window,
 * whether from the menu or otherwise, goes through OnClosing, which the view model can veto.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using STUIMvvmCommon.UI;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using TranslateFrmk;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;

namespace STUIViews
{
    /// <summary>
    /// The main window's callback types and the way to the main window, in a class that is not a WPF window: the view
    /// models that name these types load without WPF.
    /// </summary>
    public static class MainWindow
    {
        /// <summary>
        /// Callback for the message popups: it receives the button clicked, or the closing result
        /// chosen by GetButtons when the popup is closed another way.
        /// </summary>
        public delegate bool DialogCallbackDelegate(MessageBoxResult result);

        public delegate bool QuotasDialogCallbackDelegate(MessageBoxResult result, int userSelection);

        /// <summary>
        /// Returns the last MainWindowView constructed, or null if none has been built yet.
        /// </summary>
        public static MainWindowView GetInstance()
        {
            return MainWindowView.GetInstance();
        }
    }

    /// <summary>
    /// The program's main window: Placeholder holds the current screen. It also shows the program's message popups.
    /// </summary>
    public class MainWindowView : ViewWindow
    {
        private const string SuccessCode = "SUCCESS";

        /// <summary>
        /// Order matters: the index of each text is the userSelection passed to the quotas
        /// callback, from 0 to 3.
        /// </summary>
        private static readonly string[] QuotasChoices =
        {
            "Manage my system backups",
            "Change the system backup location",
            "Archive my system backups",
            "Merge my recovery points",
        };

        /// <summary>
        /// Each constructor overwrites this, so when several windows are built only the latest is
        /// returned.
        /// </summary>
        private static MainWindowView instance;

        public MainWindowView()
        {
            instance = this;
            this.Title = "WeldeVia";
            // Placeholder is the whole content until a view model is set; LayOut then replaces
            // Content with a layout that still contains this same Placeholder.
            this.Placeholder = new ContentControl();
            this.Content = this.Placeholder;
            this.DataContextChanged += this.OnDataContextChanged;
            this.Closing += this.OnClosing;
        }

        public ContentControl Placeholder { get; private set; }

        public static MainWindowView GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// The main window leaves its popup state (its screen is no longer dimmed).
        /// </summary>
        public void EndPopup()
        {
            this.Placeholder.Opacity = 1;
            this.Placeholder.IsHitTestVisible = true;
        }

        public void WindowNormalState()
        {
            this.WindowState = WindowState.Normal;
        }

        public void ShowMessageBox(string caption, MessageBoxButton messageBoxButton, MainWindow.DialogCallbackDelegate callback)
        {
            this.ShowMessageBoxExtended(caption, messageBoxButton, callback, SuccessCode);
        }

        /// <summary>
        /// Shows the message (already translated by the caller); an error code other than SUCCESS adds its translated
        /// text; the option parameters fill the message's {0}, {1}... The callback gets the button clicked.
        /// </summary>
        public void ShowMessageBoxExtended(string caption, MessageBoxButton messageBoxButton, MainWindow.DialogCallbackDelegate callback, string idErrorCode = SuccessCode, params object[] optionParams)
        {
            // Off the UI thread the call is re-run on the dispatcher; Invoke waits only until the
            // popup is shown, not until it is answered.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action(() => this.ShowMessageBoxExtended(caption, messageBoxButton, callback, idErrorCode, optionParams)));
                return;
            }

            string text = caption;
            // Empty, null and SUCCESS codes add nothing; any other code is looked up and its text
            // goes on a new line. A code missing from the table shows as the code itself.
            if (!string.IsNullOrEmpty(idErrorCode) && idErrorCode != SuccessCode)
            {
                text += Environment.NewLine + GenericTranslateManager.Instance.getValueByKey(idErrorCode);
            }

            // Formatting runs after the error text is appended, so placeholders in either part are
            // filled; with no arguments, braces are left as they are.
            if (optionParams != null && optionParams.Length > 0)
            {
                text = string.Format(CultureInfo.CurrentCulture, text, optionParams);
            }

            MessageBoxResult closedResult;
            // closedResult receives the answer reported when the popup is closed without clicking
            // a button.
            var buttons = GetButtons(messageBoxButton, out closedResult);
            this.ShowPopup(text, null, closedResult, result => callback?.Invoke(result), buttons);
        }

        /// <summary>
        /// Not enough space for the system backup: the user picks what to do (0 manage, 1 location, 2 archive, 3 merge;
        /// option is the choice selected first). OK gives the choice, Cancel or closing gives None.
        /// </summary>
        public void ShowQuotasMessage(string message, MainWindow.QuotasDialogCallbackDelegate callback, int option)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action(() => this.ShowQuotasMessage(message, callback, option)));
                return;
            }

            // Starts as the preselected option, so clicking OK without touching the radio buttons
            // returns option. An option outside 0 to 3 checks no button and is returned unchanged
            // unless the user picks one.
            int userSelection = option;
            var choices = new StackPanel { Margin = new Thickness(0, 0, 0, 12) };
            for (int i = 0; i < QuotasChoices.Length; i++)
            {
                // A per-iteration copy: otherwise the lambda would capture the shared loop
                // variable and see its final value of 4.
                int choice = i;
                var radioButton = new RadioButton { Content = QuotasChoices[i], IsChecked = i == option, Margin = new Thickness(0, 2, 0, 2) };
                radioButton.Checked += (sender, e) => userSelection = choice;
                choices.Children.Add(radioButton);
            }

            // Cancel maps to None, the same as closing the popup; userSelection is passed in every
            // case, so only the result tells OK apart.
            this.ShowPopup(
                message,
                choices,
                MessageBoxResult.None,
                result => callback?.Invoke(result, userSelection),
                new KeyValuePair<string, MessageBoxResult>("OK", MessageBoxResult.OK),
                new KeyValuePair<string, MessageBoxResult>("Cancel", MessageBoxResult.None));
        }

        /// <summary>
        /// Gives each button set its buttons in display order, plus the result reported on other
        /// closings. MessageBoxResult has both OK and Ok; each set returns the spelling that
        /// matches its own name.
        /// </summary>
        private static KeyValuePair<string, MessageBoxResult>[] GetButtons(MessageBoxButton messageBoxButton, out MessageBoxResult closedResult)
        {
            var ok = new KeyValuePair<string, MessageBoxResult>("OK", MessageBoxResult.OK);
            var okLower = new KeyValuePair<string, MessageBoxResult>("OK", MessageBoxResult.Ok);
            var yes = new KeyValuePair<string, MessageBoxResult>("Yes", MessageBoxResult.Yes);
            var no = new KeyValuePair<string, MessageBoxResult>("No", MessageBoxResult.No);
            var cancel = new KeyValuePair<string, MessageBoxResult>("Cancel", MessageBoxResult.Cancel);
            if (messageBoxButton == MessageBoxButton.OKCancel)
            {
                closedResult = MessageBoxResult.Cancel;
                return new[] { ok, cancel };
            }

            if (messageBoxButton == MessageBoxButton.OkCancel)
            {
                closedResult = MessageBoxResult.Cancel;
                return new[] { okLower, cancel };
            }

            if (messageBoxButton == MessageBoxButton.YesNo || messageBoxButton == MessageBoxButton.YESNO)
            {
                // Closed without an answer: Cancel, which the callers read as neither Yes nor No (CDPMainViewModel moves the database on it).
                closedResult = MessageBoxResult.Cancel;
                return new[] { yes, no };
            }

            if (messageBoxButton == MessageBoxButton.YesNoCancel)
            {
                closedResult = MessageBoxResult.Cancel;
                return new[] { yes, no, cancel };
            }

            if (messageBoxButton == MessageBoxButton.Ok)
            {
                closedResult = MessageBoxResult.Ok;
                return new[] { okLower };
            }

            // Any other value, OK included, shows one OK button, and closing the popup also
            // reports OK.
            closedResult = MessageBoxResult.OK;
            return new[] { ok };
        }

        /// <summary>
        /// Shows the popup over the dimmed screen without waiting for it (a scheduled backup goes on and closes the
        /// program); the answer goes to done once the popup has closed.
        /// </summary>
        private void ShowPopup(string text, UIElement choices, MessageBoxResult closedResult, Action<MessageBoxResult> done, params KeyValuePair<string, MessageBoxResult>[] buttons)
        {
            // Holds closedResult until a button click replaces it; the Closed handler reads it, so
            // closing from the title bar reports closedResult.
            MessageBoxResult result = closedResult;
            var popup = new Window
            {
                Title = this.Title,
                SizeToContent = SizeToContent.WidthAndHeight,
                MaxWidth = 520,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
            };
            // The main window becomes owner only when it is visible, since WPF refuses an owner
            // that has not been shown; otherwise the popup is centred on the screen.
            if (this.IsVisible)
            {
                popup.Owner = this;
                popup.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 12) });
            if (choices != null)
            {
                panel.Children.Add(choices);
            }

            var buttonPanel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            foreach (var pair in buttons)
            {
                MessageBoxResult value = pair.Value;
                var button = new Button { Content = pair.Key, MinWidth = 80, Margin = new Thickness(8, 0, 0, 0), IsDefault = buttonPanel.Children.Count == 0 };
                button.Click += (sender, e) =>
                {
                    // Only records the choice and closes the popup; the answer reaches the caller
                    // through the Closed handler, the single path for clicks and other closings.
                    result = value;
                    popup.Close();
                };
                buttonPanel.Children.Add(button);
            }

            panel.Children.Add(buttonPanel);
            popup.Content = panel;

            popup.Closed += (sender, e) =>
            {
                // The main window is restored before the callback runs, so a callback that opens
                // another popup dims the screen again rather than having its dimming undone.
                this.EndPopup();
                done(result);
            };
            // Only Placeholder is dimmed and disabled; the menu that LayOut places around it stays
            // usable.
            this.Placeholder.Opacity = 0.5;
            this.Placeholder.IsHitTestVisible = false;
            // Show rather than ShowDialog: this returns at once and does not hold the caller's
            // thread.
            popup.Show();
        }

        /// <summary>
        /// The view model's commands (the menu) above Placeholder.
        /// </summary>
        protected override void LayOut(ViewModelBase viewModel)
        {
            this.Content = ViewLayout.Build(this, viewModel, null, true, this.Placeholder);

            // The menu's CloseWindow button closes the window, whose closing runs CloseWindowCommand (OnClosing).
            var menu = (Panel)((DockPanel)this.Content).Children[0];
            // Expects the layout to be a DockPanel whose first child is the menu panel; only
            // buttons bound to CloseWindowCommand are changed.
            foreach (var button in menu.Children.OfType<Button>().Where(b => BindingOperations.GetBinding(b, ButtonBase.CommandProperty).Path.Path == "CloseWindowCommand"))
            {
                // With the binding cleared, the click no longer runs the command itself; the
                // command then runs once, from OnClosing, after the view model has agreed to
                // close.
                BindingOperations.ClearBinding(button, ButtonBase.CommandProperty);
                button.Click += (sender, e) => this.Close();
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var mainWindowViewModel = e.NewValue as IMainWindowViewModel;
            // A view model that already has a main window keeps it; only one without one receives
            // this window.
            if (mainWindowViewModel != null && mainWindowViewModel.MainWindow == null)
            {
                mainWindowViewModel.MainWindow = this;
            }
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (this.VM != null && !this.VM.IsWindowClosureAllowed())
            {
                e.Cancel = true;
                return;
            }

            // Only the program's MainWindowViewModel gets its CloseWindowCommand run; other view
            // models close without it.
            var mainWindowViewModel = this.VM as WeldeVia.MainWindowViewModel;
            if (mainWindowViewModel != null)
            {
                mainWindowViewModel.CloseWindowCommand.Execute(null);
            }
        }
    }
}
