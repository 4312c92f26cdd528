namespace STUIMvvmCommon.Service
{
    /// <summary>
    /// The buttons a message box offers.
    /// </summary>
    public enum MessageBoxButton
    {
        OK,
        OKCancel,
        YesNo,
        YesNoCancel,

        Ok = OK,
        OkCancel = OKCancel,
        YESNO = YesNo,
    }
}
