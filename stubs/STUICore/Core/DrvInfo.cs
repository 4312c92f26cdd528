// Working replacement for the product's STUICore library, which is not available (STUICore.Core): written from what the program calls.
namespace STUICore.Core
{
    using System;
    using System.IO;

    public class DrvInfo
    {
        /// <summary>
        /// Root of the drive ("E:\" on Windows, the mount point elsewhere)
        /// </summary>
        public string DriveLetter { get; set; }

        public bool CompareDriveLetter(DrvInfo other)
        {
            return other != null && this.CompareDriveLetter(other.DriveLetter);
        }

        public bool CompareDriveLetter(string driveLetter)
        {
            return this.DriveLetter != null && driveLetter != null
                && string.Equals(Normalize(this.DriveLetter), Normalize(driveLetter), StringComparison.OrdinalIgnoreCase);
        }

        public DriveInfo GetBaseDriveInfo()
        {
            return new DriveInfo(this.DriveLetter);
        }

        private static string Normalize(string root)
        {
            var trimmed = root.Trim().TrimEnd('\\', '/');
            return trimmed.Length == 0 ? "/" : trimmed;
        }
    }
}
