namespace STCommonData.Context
{
    using STUICore.Logging;

    public class LogManager
    {
        public void WriteLog(string message, LogLevel level)
        {
            UILoger.Log(level + ": " + message);
        }
    }
}
