namespace STCommonData.Context
{
    public enum LogLevel
    {
        Error,
    }
}
