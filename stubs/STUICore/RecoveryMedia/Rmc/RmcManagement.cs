// Working replacement for the product's STUICore library, which is not available (STUICore.RecoveryMedia.Rmc): written from what the program calls.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using STUICore.Core;

namespace STUICore.RecoveryMedia.Rmc
{
    // The recovery media created on this machine, one date per line in "Rmc.txt" of the data folder; their number is capped.
    public static class RmcManagement
    {
        private const int MaxRmcCount = 3;

        private static string FilePath
        {
            get { return DataFolder.Combine("Rmc.txt"); }
        }

        public static bool CanCreateRmc()
        {
            return Count() < MaxRmcCount;
        }

        public static int LimitCount()
        {
            return MaxRmcCount;
        }

        public static void CreateRmcFlags()
        {
            File.AppendAllText(FilePath, DateTime.Now.ToString("o", CultureInfo.InvariantCulture) + Environment.NewLine);
        }

        internal static int Count()
        {
            return File.Exists(FilePath) ? File.ReadAllLines(FilePath).Count(l => l.Trim().Length > 0) : 0;
        }
    }
}
