/*
 * Holds the shared restore choice (recovery type, driver category and item) that screens fill in
 * step by step; Initialize returns all three to empty.
 */
using STUIComponents.AppDrvRestore;
using STUICore.RecoveryMedia.Adr;

namespace WeldeVia.Implementation.Restore.Adr
{
    public class AppDrvRestoreUserSelection
    {
        public RecoveryType RecoveryType { get; set; }
        public DriverType DriverType { get; set; }
        public RecoveryItem RestoreItem { get; set; }

        public void Initialize()
        {
            RecoveryType = STUIComponents.AppDrvRestore.RecoveryType.None;
            DriverType = DriverType.Unknown;
            RestoreItem = null;
        }
    }
}
