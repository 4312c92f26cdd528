/*
 * Wraps view-model delegates as a WPF ICommand. WPF passes an untyped parameter, which Cast turns
 * into T before either delegate sees it.
 */
namespace STUIMvvmCommon.ViewModel
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// A command whose execution and availability are delegated to the view model.
    /// </summary>
    /// <typeparam name="T">The type of the command parameter.</typeparam>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> execute;

        private readonly Func<T, bool> canExecute;

        public DelegateCommand(Action<T> execute)
            : this(execute, null)
        {
        }

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Handlers go to CommandManager.RequerySuggested instead of being stored, so this command
        /// never raises the event itself. ViewModelBase.DispatcherTimerTick can force such a
        /// requery.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // Without a predicate the command is always available.
            return this.canExecute == null || this.canExecute(Cast(parameter));
        }

        public void Execute(object parameter)
        {
            // A null execute delegate makes Execute do nothing.
            if (this.execute != null)
            {
                this.execute(Cast(parameter));
            }
        }

        private static T Cast(object parameter)
        {
            // Null, or a parameter of another type, becomes default(T) (for example 0 when T is
            // int), so both delegates must accept that value.
            return parameter is T ? (T)parameter : default(T);
        }
    }
}
