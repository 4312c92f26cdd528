// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STCommonData.Context
{
    public class LogManager
    {
        public void WriteLog(string a0, LogLevel a1) { }
    }
}
