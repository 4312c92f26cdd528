// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Migration
{
    public enum MigrationState
    {
        Archive,
        Downsize,
    }
}
