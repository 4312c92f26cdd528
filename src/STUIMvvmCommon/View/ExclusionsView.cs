namespace STUIMvvmCommon.View
{
    public class ExclusionsView : ViewBase
    {
    }
}
