// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STOLIndexManagement
{
    public enum enumOnlineBackupServiceState
    {
        OL_BK_SERVICE_STATE_STARTED,
        Running,
    }
}
