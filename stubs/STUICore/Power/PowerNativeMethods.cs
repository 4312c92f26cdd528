// STAND-IN for the operating system's power requests (keep the machine awake during a long job, then give
// the power management back): it only remembers the state asked for.
namespace STUICore.Power
{
    public static class PowerNativeMethods
    {
        private static bool continuousPower;

        public static void SetContinuousPower()
        {
            continuousPower = true;
        }

        public static void RestorePowerState()
        {
            continuousPower = false;
        }
    }
}
