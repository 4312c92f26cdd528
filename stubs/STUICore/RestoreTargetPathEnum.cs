// Working replacement for the product's STUICore library, which is not available (STUICore): written from what the program calls.
namespace STUICore
{
    public enum RestoreTargetPathEnum
    {
        Custom,
        Origin,
    }
}
