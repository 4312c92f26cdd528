namespace eu_me_UserControlWPF.Core
{
    using System.Collections.ObjectModel;

    public class ObservableCollectionEx<T> : ObservableCollection<T>
    {
    }
}
