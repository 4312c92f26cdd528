namespace STUICore
{
    public enum RestoreTargetPathEnum
    {
        Custom,
        Origin,
    }
}
