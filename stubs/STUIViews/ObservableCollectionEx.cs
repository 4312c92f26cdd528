// Working replacement for the product's STUIViews library, which is not available (STUIViews): written from what the program calls.
namespace STUIViews
{
    /// <summary>
    /// The same collection under the name the views' namespace gives it
    /// </summary>
    public class ObservableCollectionEx<T> : eu_me_UserControlWPF.Core.ObservableCollectionEx<T>
    {
    }
}
