namespace STUIViews
{
    /// <summary>
    /// The same collection under the name the views' namespace gives it
    /// </summary>
    public class ObservableCollectionEx<T> : eu_me_UserControlWPF.Core.ObservableCollectionEx<T>
    {
    }
}
