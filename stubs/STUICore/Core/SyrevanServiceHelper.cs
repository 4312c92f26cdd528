// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Core
{
    public static class SyrevanServiceHelper
    {
        public static SyrevanServiceHelper.Platform GetPlatform() { throw new NotImplementedException(); }

        public enum Platform
        {
            X64,
            X86,
        }
    }
}
