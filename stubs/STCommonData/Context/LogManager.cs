// Working replacement for the product's STCommonData library, which is not available (STCommonData.Context): written from what the program calls.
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
