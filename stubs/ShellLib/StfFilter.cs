// Working replacement for the product's ShellLib library, which is not available (ShellLib): written from what the program calls.
using System;
using System.IO;

namespace ShellLib
{
    // Which folders the folder dialog accepts: removable and network drives only when asked for.
    public class StfFilter
    {
        public bool ShowRemovableDrive { get; set; }

        public bool ShowNetworkDrive { get; set; }

        public bool ShouldShow(string path)
        {
            DriveType type;
            try
            {
                type = new DriveInfo(Path.GetPathRoot(path)).DriveType;
            }
            catch (ArgumentException)
            {
                return true;
            }

            return (type != DriveType.Removable || this.ShowRemovableDrive) && (type != DriveType.Network || this.ShowNetworkDrive);
        }
    }
}
