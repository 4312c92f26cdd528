/*
 * Contract for building a screen's view model from its ViewModelEnum value.
 */
namespace STUIMvvmCommon.ViewModel
{
    public interface IViewModelFactory
    {
        ViewModelBase GetViewModel(ViewModelEnum viewModelType);
    }
}
