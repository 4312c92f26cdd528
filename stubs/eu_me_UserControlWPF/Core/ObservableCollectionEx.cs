// Working replacement for the product's eu_me_UserControlWPF library, which is not available (eu_me_UserControlWPF.Core): written from what the program calls.
namespace eu_me_UserControlWPF.Core
{
    using System.Collections.ObjectModel;

    public class ObservableCollectionEx<T> : ObservableCollection<T>
    {
    }
}
