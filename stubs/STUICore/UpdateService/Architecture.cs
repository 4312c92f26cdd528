namespace STUICore.UpdateService
{
    public enum Architecture
    {
        None,
        x64,
        x86,
    }
}
