// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Migration
{
    public class MigrationSingleton
    {
        public bool IsMigrationMode { get; set; }
        public static MigrationSingleton Instance { get; set; }
    }
}
