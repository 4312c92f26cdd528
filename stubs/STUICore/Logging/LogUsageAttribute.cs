// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Logging
{
    public class LogUsageAttribute : Attribute
    {
        public LogUsageAttribute(string a0) { }
    }
}
