// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Core
{
    public static class EnvironmentHelper
    {
        public static object GetOsName() { throw new NotImplementedException(); }
        public static bool Is24Hours() { throw new NotImplementedException(); }
        public static bool IsTabletSystem() { throw new NotImplementedException(); }
    }
}
