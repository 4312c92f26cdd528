// Stand-in for the operating system's power requests (keep the machine awake during a long job, then give
// the power management back): it does nothing.
namespace STUICore.Power
{
    public static class PowerNativeMethods
    {
        public static void SetContinuousPower()
        {
        }

        public static void RestorePowerState()
        {
        }
    }
}
