// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace WCFComm
{
    public enum RestoreStep
    {
        PREPARE_FILE,
        RESTORE_FILE,
    }
}
