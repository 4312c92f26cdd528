// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STCommonData.Context
{
    public enum LogLevel
    {
        Error,
    }
}
