// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STCDPIndexManagement
{
    public enum enumCDPBackupServiceState
    {
        RUNNING,
        ServiceRunning,
        ServiceStopped,
        on,
    }
}
