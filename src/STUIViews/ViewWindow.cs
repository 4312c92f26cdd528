/*
 * Builds a window's content from its view model. Setting VM or DataContext lays out the new view
 * model and subscribes to its RequestClose, after unsubscribing the previous one. A close request
 * from any thread then closes the window on its dispatcher thread.
 */
using System;
using System.Windows;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;

namespace STUIViews
{
    /// <summary>
    /// Window whose view model is its DataContext; it closes when the view model requests it.
    /// </summary>
    public class ViewWindow : Window
    {
        /// <summary>
        /// Set once the window has closed, so later close requests do nothing.
        /// </summary>
        private bool closed;

        public ViewWindow()
        {
            this.DataContextChanged += this.OnDataContextChanged;
        }

        public ViewModelBase VM
        {
            get
            {
                return this.DataContext as ViewModelBase;
            }

            set
            {
                this.DataContext = value;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            this.closed = true;
            base.OnClosed(e);
        }

        /// <summary>
        /// Lays out the window's view model (see ViewLayout).
        /// </summary>
        protected virtual void LayOut(ViewModelBase viewModel)
        {
            this.Content = ViewLayout.Build(this, viewModel, null, false);
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detaching the old view model stops its close requests from reaching this window.
            var oldViewModel = e.OldValue as ViewModelBase;
            if (oldViewModel != null)
            {
                oldViewModel.RequestClose -= this.OnRequestClose;
            }

            var newViewModel = e.NewValue as ViewModelBase;
            if (newViewModel != null)
            {
                newViewModel.RequestClose += this.OnRequestClose;
                this.LayOut(newViewModel);
            }
        }

        private void OnRequestClose(object sender, EventArgs e)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                // Close must run on the window's thread, so requests from other threads are re-run
                // there and the caller waits.
                this.Dispatcher.Invoke(new Action(() => this.OnRequestClose(sender, e)));
                return;
            }

            if (!this.closed)
            {
                this.Close();
            }
        }
    }
}
