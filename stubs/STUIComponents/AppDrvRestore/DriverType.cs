// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUIComponents.AppDrvRestore
{
    public enum DriverType
    {
        Display,
        Input,
        Network,
        Others,
        Printer,
        Sound,
        Unknown,
    }
}
