/*
 * Adds no members; a screen type deriving from ViewBase.
 */
namespace STUIMvvmCommon.View
{
    public class MoveProcessView : ViewBase
    {
    }
}
