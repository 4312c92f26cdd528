// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUIViews
{
    public class LogInfo
    {
        public object Date { get; set; }
    }
}
