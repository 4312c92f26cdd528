// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace DsProtectionIndex.Core
{
    public static class ProtectionIndexHelper
    {
        public static void InitiliazeItems() { }
    }
}
