// Working replacement for the product's STCommonData library, which is not available (STCommonData.Context): the session's shared state: settings handed between the view models and the handlers, and the log.
namespace STCommonData.Context
{
    using System.Collections.Generic;

    public class WorkContext
    {
        private static readonly WorkContext TheInstance = new WorkContext();

        private WorkContext()
        {
            this.ContextSettings = new Dictionary<string, string>();
            this.LogMgr = new LogManager();
        }

        public static WorkContext Instance
        {
            get { return TheInstance; }
        }

        public Dictionary<string, string> ContextSettings { get; private set; }

        public LogManager LogMgr { get; private set; }
    }
}
