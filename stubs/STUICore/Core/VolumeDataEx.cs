// Working replacement for the product's STUICore library, which is not available (STUICore.Core): identity of the volume that holds a path: the drive found with System.IO.DriveInfo (longest matching root),
// its ID and serial computed from what the OS tells of it (label, file system, size), so they stay the same
// when the volume comes back under another letter or mount point.
namespace STUICore.Core
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;

    public class VolumeDataEx
    {
        public string VolumeID { get; private set; }

        public uint VolumeSN { get; private set; }

        public void Initialize(string path)
        {
            this.VolumeID = string.Empty;
            this.VolumeSN = 0;
            var drive = FindDrive(path);
            if (drive == null || !drive.IsReady)
            {
                return;
            }

            var identity = string.Join("|", drive.VolumeLabel, drive.DriveFormat, drive.TotalSize.ToString());
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(identity));
                this.VolumeSN = BitConverter.ToUInt32(hash, 0);
                this.VolumeID = string.Format(@"\\?\Volume{{{0}}}\", new Guid(hash));
            }
        }

        /// <summary>
        /// The drive whose root is the longest start of the given path
        /// </summary>
        public static DriveInfo FindDrive(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            string full;
            try
            {
                full = Path.GetFullPath(path);
            }
            catch (Exception)
            {
                return null;
            }

            full = full.TrimEnd('\\', '/');
            return DriveInfo.GetDrives()
                .Where(d => IsUnder(full, d.RootDirectory.FullName.TrimEnd('\\', '/')))
                .OrderByDescending(d => d.RootDirectory.FullName.Length)
                .FirstOrDefault();
        }

        private static bool IsUnder(string path, string root)
        {
            return string.Equals(path, root, StringComparison.OrdinalIgnoreCase)
                || path.StartsWith(root + "\\", StringComparison.OrdinalIgnoreCase)
                || path.StartsWith(root + "/", StringComparison.Ordinal);
        }
    }
}
