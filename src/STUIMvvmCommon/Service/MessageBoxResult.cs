namespace STUIMvvmCommon.Service
{
    /// <summary>
    /// The button the user chose in a message box (Close: the box was closed without a choice).
    /// </summary>
    public enum MessageBoxResult
    {
        None,
        OK,
        Cancel,
        Yes,
        No,
        Close,

        Ok = OK,
    }
}
