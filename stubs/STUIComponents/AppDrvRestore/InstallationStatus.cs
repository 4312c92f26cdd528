// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;


namespace STUIComponents.AppDrvRestore
{
    public enum InstallationStatus
    {
        Error,
        Installed,
        Unknown,
    }
}
