/*
 * Minimal INotifyPropertyChanged base that uses the same raise pattern as ViewModelBase, without
 * being a DependencyObject.
 */
namespace STUIMvvmCommon.ViewModel
{
    using System.ComponentModel;

    /// <summary>
    /// Small bindable object (list items, process steps).
    /// </summary>
    public class Notifiable : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means a handler removed from another thread cannot leave
            // it null between the check and the call.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
