// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STCommonData.Context
{
    public class WorkContext
    {
        public Dictionary<string, string> ContextSettings { get; set; }
        public LogManager LogMgr { get; set; }
        public static WorkContext Instance { get; set; }
    }
}
