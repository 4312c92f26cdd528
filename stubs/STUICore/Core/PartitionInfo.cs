// Stand-in for the hidden partitions of the machine (recovery, recovery image, EFI system partition).
// A partition is a folder named by an app setting; without the setting (or the folder) it is absent.
namespace STUICore.Core
{
    using System.Configuration;
    using System.IO;

    public class PartitionInfo
    {
        private readonly string settingName;

        public PartitionInfo(string settingName)
        {
            this.settingName = settingName;
            this.InitLetter();
        }

        public bool IsAvailable
        {
            get { return !string.IsNullOrEmpty(this.Letter); }
        }

        /// <summary>
        /// Root folder of the partition, empty when the partition is absent
        /// </summary>
        public string Letter { get; private set; }

        public void InitLetter()
        {
            var folder = ConfigurationManager.AppSettings[this.settingName];
            this.Letter = !string.IsNullOrEmpty(folder) && Directory.Exists(folder)
                ? Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar
                : string.Empty;
        }

        /// <summary>
        /// Root of the partition; when it is absent, a root that begins no real path (":\")
        /// </summary>
        public string GetLetterPath()
        {
            return this.IsAvailable ? this.Letter : ":" + Path.DirectorySeparatorChar;
        }
    }
}
