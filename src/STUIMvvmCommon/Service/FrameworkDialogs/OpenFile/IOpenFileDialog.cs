namespace STUIMvvmCommon.Service.FrameworkDialogs.OpenFile
{
    /// <summary>
    /// An open-file dialog handed to the view models by a factory (no member is used yet).
    /// </summary>
    public interface IOpenFileDialog
    {
    }
}
