/*
 * Implements IWindowViewModelMappings without adding any members of its own.
 */
namespace STUIMvvmCommon.ViewModel
{
    public class WindowViewModelMappings : IWindowViewModelMappings
    {
    }
}
