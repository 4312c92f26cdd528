// Stand-in for the index database (DMDB.db, path in WorkContext "DBPath"): a text file that records the
// drives of the machine ("<drive>|<label>|<format>" lines); the search itself reads the backup stores.
namespace Proxies
{
    using System;
    using System.IO;
    using System.Linq;
    using STCommonData.Context;
    using STUICore.Core;

    public static class IndexDbManager
    {
        public static bool CreateDatabase()
        {
            try
            {
                var path = DatabasePath();
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                if (!File.Exists(path))
                {
                    File.WriteAllText(path, string.Empty);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool UpdateDevicesTables()
        {
            try
            {
                var path = DatabasePath();
                if (!File.Exists(path))
                {
                    return false;
                }

                File.WriteAllLines(path, DriveInfo.GetDrives().Where(x => x.IsReady).Select(x => x.Name + "|" + x.VolumeLabel + "|" + x.DriveFormat));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string DatabasePath()
        {
            string path = null;
            WorkContext.Instance?.ContextSettings?.TryGetValue("DBPath", out path);
            return string.IsNullOrEmpty(path) ? DataFolder.Combine("DMDB.db") : path;
        }
    }
}
