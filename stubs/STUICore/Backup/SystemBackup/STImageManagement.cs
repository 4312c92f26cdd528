// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUICore;

namespace STUICore.Backup.SystemBackup
{
    public static class STImageManagement
    {
        public static int GetFsbCount() { throw new NotImplementedException(); }
        public static List<STImage> LoadImageList() { throw new NotImplementedException(); }
    }
}
