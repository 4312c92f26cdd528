/*
 * Wraps an unsigned value given at construction as a bindable SupportedMedias property; its setter
 * raises the notification on every assignment, even when the value is unchanged.
 */
using STUIMvvmCommon.ViewModel;

namespace WeldeVia.Implementation.Common.Burning
{
    public class SuppportedMediaViewModel : ViewModelBase
    {
        private uint _supportedMedias;

        public uint SupportedMedias
        {
            get { return _supportedMedias; }
            set
            {
                _supportedMedias = value;
                OnPropertyChanged("SupportedMedias");
            }
        } 

        public SuppportedMediaViewModel(uint supportedMedias)
        {
            SupportedMedias = supportedMedias;
        }
    }
}
