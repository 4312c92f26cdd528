/*
 * Holds the menu text and the selected feature index for the migration main screen; both raise
 * PropertyChanged on every set, and the constructor starts the selection at index 0.
 */
namespace WeldeVia.Implementation.Migration
{
    using STUIMvvmCommon.ViewModel;

    class MigrationMainViewModel : ViewModelBase
    {
        private int _selectedFeatureIndex;

        private string _menuText;

        public int SelectedFeatureIndex
        {
            get { return _selectedFeatureIndex; }
            set
            {
                _selectedFeatureIndex = value;
                OnPropertyChanged("SelectedFeatureIndex");
            }
        }

        public string MenuText
        {
            get { return _menuText; }
            set
            {
                _menuText = value;
                OnPropertyChanged("MenuText");
            }
        }

        public MigrationMainViewModel(string menuText)
        {
            MenuText = menuText;
            SelectedFeatureIndex = 0;
        }
    }
}
