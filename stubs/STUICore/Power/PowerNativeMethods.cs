// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Power
{
    public static class PowerNativeMethods
    {
        public static void RestorePowerState() { }
        public static void SetContinuousPower() { }
    }
}
