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

        /// <summary>
        /// Whether the drive is the one named, or the one a path (such as a rescue disk's folder) lies on
        /// </summary>
        public bool CompareDriveLetter(string driveLetter)
        {
            if (this.DriveLetter == null || driveLetter == null)
            {
                return false;
            }

            string drive = Normalize(this.DriveLetter), other = Normalize(driveLetter);
            return string.Equals(drive, other, StringComparison.OrdinalIgnoreCase)
                || other.StartsWith(drive.TrimEnd('/') + "\\", StringComparison.OrdinalIgnoreCase)
                || other.StartsWith(drive.TrimEnd('/') + "/", StringComparison.OrdinalIgnoreCase);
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
