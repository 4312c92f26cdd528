// Working replacement for the product's STUICore library, which is not available (STUICore.Logging): written from what the program calls.
using System;

namespace STUICore.Logging
{
    /// <summary>
    /// Names the user action that a command stands for.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public class LogUsageAttribute : Attribute
    {
        public LogUsageAttribute(string usage)
        {
            this.Usage = usage;
        }

        public string Usage { get; private set; }
    }
}
