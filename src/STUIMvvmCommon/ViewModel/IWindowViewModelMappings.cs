namespace STUIMvvmCommon.ViewModel
{
    /// <summary>
    /// Which window shows which view model (registered with the services; no member is used yet).
    /// </summary>
    public interface IWindowViewModelMappings
    {
    }
}
