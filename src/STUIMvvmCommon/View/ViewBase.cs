namespace STUIMvvmCommon.View
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;
    using STUIMvvmCommon.ViewModel;
    using STUIViews;

    /// <summary>
    /// Base of the views. The main window shows one main view; a main view may show one sub view in its sub-view host.
    /// </summary>
    public class ViewBase : UserControl
    {
        /// <summary>
        /// Only what LockUI disabled itself. UnLockUI re-enables these and no others, so controls
        /// that were already disabled stay disabled.
        /// </summary>
        private static readonly List<UIElement> LockedElements = new List<UIElement>();

        // A sub view chosen while the next main view is being made (its view model picks its first tab):
        // it goes with that main view when ChangeMainView follows in the same dispatcher turn.
        private static bool subViewPending;

        // Locked by LockUI; pending while the dispatcher turn that locked runs: a main view shown in that turn is the
        // process's own screen (its view model locks as it is made), a later one replaces it and releases the lock.
        private static bool locked;

        private static bool lockPending;

        private ContentControl subViewHost;

        public ViewBase()
        {
            // The layout is rebuilt each time the data context changes. LayOut ignores a data
            // context that is only inherited.
            this.DataContextChanged += (sender, e) => this.LayOut();
            this.PremiumGates = new Dictionary<string, string>();
        }

        public static FrameworkElement CurrentMainView { get; private set; }

        public static FrameworkElement CurrentSubView { get; private set; }

        public static object CurrentMainWindowViewModel
        {
            get
            {
                // Also asked from the workers (the end of a scheduled backup): the window is read on its own thread.
                var application = Application.Current;
                // Null when there is no application. Otherwise the read runs on the UI thread, and
                // a worker that calls it waits until the dispatcher has run it.
                return application == null ? null : application.Dispatcher.Invoke(() => application.MainWindow != null ? application.MainWindow.DataContext : null);
            }
        }

        public ViewModelBase VM
        {
            get { return this.DataContext as ViewModelBase; }
            set { this.DataContext = value; }
        }

        /// <summary>
        /// Where this view shows its sub view. A view may place it in its layout; otherwise it goes under the view's content.
        /// </summary>
        public ContentControl SubViewHost
        {
            // Made once and kept, so every rebuilt layout and ShowSubView use the same host.
            get { return this.subViewHost ?? (this.subViewHost = new ContentControl()); }
        }

        /// <summary>
        /// What the buttons of the view's layout pass to their commands, where the view knows it better than ViewLayout.
        /// </summary>
        protected object CommandParameter { get; set; }

        /// <summary>
        /// The commands that a Premium flag of the view model gates (the commands do not check it): command name, flag name.
        /// ViewLayout enables their buttons only while the flag is true.
        /// </summary>
        internal Dictionary<string, string> PremiumGates { get; private set; }

        /// <summary>
        /// Shows a view in the main window (showBackButton and isHome are kept for the callers: each view has its own back command).
        /// </summary>
        public static void ChangeMainView(object view, bool showBackButton = false, bool isHome = false, bool showNewWindow = false)
        {
            if (showNewWindow)
            {
                // This is a separate window owned by the main window. The current views, the lock
                // and the help context stay as they are.
                new Window { Content = view, Owner = Application.Current.MainWindow, SizeToContent = SizeToContent.WidthAndHeight }.Show();
                return;
            }

            // The lock is released only when it was taken in an earlier dispatcher turn. A main
            // view shown in the same turn as LockUI is the locked process's own screen.
            if (locked && !lockPending)
            {
                UnLockUI();
            }

            MainWindow.GetInstance().Placeholder.Content = view;
            CurrentMainView = view as FrameworkElement;
            // A sub view chosen earlier in this turn stays. Otherwise the previous main view's sub
            // view is dropped.
            if (!subViewPending)
            {
                CurrentSubView = null;
            }

            // Help follows the sub view when there is one.
            SetHelpContext(CurrentSubView ?? view);
            ShowSubView();
        }

        public static void ChangeSubView(object view, bool showBackButton = false)
        {
            CurrentSubView = view as FrameworkElement;
            // At most one reset is queued per turn. It runs after the current dispatcher work and
            // ends the pending state.
            if (!subViewPending)
            {
                subViewPending = true;
                Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() => subViewPending = false));
            }

            SetHelpContext(view);
            ShowSubView();
        }

        /// <summary>
        /// Locks the main window while a process runs: all but the current view, whose Cancel stays usable.
        /// Without tab navigation the keyboard cannot move the focus either. The main window may not be closed until UnLockUI.
        /// </summary>
        public static void LockUI(bool acceptTabNavigation = true)
        {
            var application = Application.Current;
            application.Dispatcher.Invoke((Action)(() =>
            {
                var window = application.MainWindow;
                locked = lockPending = true;
                // lockPending is cleared by this queued call at the next turn. From then on, a new
                // main view releases the lock.
                window.Dispatcher.BeginInvoke((Action)(() => lockPending = false));
                var mainWindowViewModel = window.DataContext as ViewModelBase;
                if (mainWindowViewModel != null)
                {
                    mainWindowViewModel.AllowWindowClosure = false;
                }

                if (!acceptTabNavigation)
                {
                    KeyboardNavigation.SetTabNavigation(window, KeyboardNavigationMode.None);
                }

                // Walks up from the shown view to the window and disables every enabled sibling at
                // each panel on the way, so only the path to the view stays usable. With no
                // current view, nothing is disabled.
                DependencyObject kept = CurrentSubView ?? CurrentMainView;
                while (kept != null && kept != window)
                {
                    // The visual parent comes first. The logical parent covers elements that are
                    // not in the visual tree.
                    var parent = VisualTreeHelper.GetParent(kept) ?? LogicalTreeHelper.GetParent(kept);
                    var panel = parent as Panel;
                    if (panel != null)
                    {
                        foreach (UIElement sibling in panel.Children)
                        {
                            // Siblings that are already disabled are not recorded, so a second
                            // LockUI adds nothing twice.
                            if (sibling != kept && sibling.IsEnabled)
                            {
                                sibling.IsEnabled = false;
                                LockedElements.Add(sibling);
                            }
                        }
                    }

                    kept = parent;
                }
            }));
        }

        public static void UnLockUI()
        {
            var application = Application.Current;
            application.Dispatcher.Invoke((Action)(() =>
            {
                var window = application.MainWindow;
                locked = false;
                foreach (var element in LockedElements)
                {
                    element.IsEnabled = true;
                }

                LockedElements.Clear();
                // Cleared whether or not LockUI set it, which restores the inherited tab
                // navigation.
                window.ClearValue(KeyboardNavigation.TabNavigationProperty);
                var mainWindowViewModel = window.DataContext as ViewModelBase;
                if (mainWindowViewModel != null)
                {
                    mainWindowViewModel.AllowWindowClosure = true;
                }
            }));
        }

        /// <summary>
        /// The buttons of these commands are enabled only while the view model's Premium flag premiumFlag is true.
        /// </summary>
        protected void GatePremium(string premiumFlag, params string[] commands)
        {
            foreach (var command in commands)
            {
                // A later gate for the same command replaces its flag. ViewLayout.Build reads the
                // gates, so a gate added after the layout is built applies only when it is built
                // again.
                this.PremiumGates[command] = premiumFlag;
            }
        }

        private static void SetHelpContext(object view)
        {
            if (view != null)
            {
                // The help context is keyed by the view's type name.
                ViewModelBase.CurrentHelpContext = new HelpContext(view.GetType().Name);
            }
        }

        private static void ShowSubView()
        {
            var mainView = CurrentMainView as ViewBase;
            var subView = CurrentSubView;
            // Nothing is shown until both exist. A sub view set before its main view is placed by
            // the ChangeMainView that follows.
            if (mainView == null || subView == null)
            {
                return;
            }

            var host = mainView.SubViewHost;
            // A host that is not yet in any tree (the view has not been laid out) goes under the
            // view's content.
            if (host.Parent == null)
            {
                mainView.PlaceSubViewHost();
            }

            // An element has only one logical parent. The sub view is taken out of the host that
            // showed it before; otherwise assigning it here would throw.
            var previousHost = subView.Parent as ContentControl;
            if (previousHost != null && previousHost != host)
            {
                previousHost.Content = null;
            }

            host.Content = subView;
        }

        /// <summary>
        /// Lays out the view's own view model (not one it inherits from the view that holds it), with the sub-view host under it.
        /// </summary>
        private void LayOut()
        {
            // Only a data context set on this view itself counts, since an inherited one belongs
            // to the view that holds it. Setting it to null keeps the last layout.
            if (this.DataContext != null && this.ReadLocalValue(DataContextProperty) != DependencyProperty.UnsetValue)
            {
                this.Content = ViewLayout.Build(this, this.DataContext, this.CommandParameter, false, this.SubViewHost);
            }
        }

        private void PlaceSubViewHost()
        {
            var content = this.Content as UIElement;
            if (content == null)
            {
                this.Content = this.SubViewHost;
                return;
            }

            // Content is cleared first, so the old content has no parent when it moves into the
            // dock panel.
            this.Content = null;
            // The host is added last, so it fills the space under the content.
            var panel = new DockPanel { LastChildFill = true };
            DockPanel.SetDock(content, Dock.Top);
            panel.Children.Add(content);
            panel.Children.Add(this.SubViewHost);
            this.Content = panel;
        }
    }
}
