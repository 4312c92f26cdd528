// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using System.IO;

namespace STUICore.Core
{
    public class DrvInfo
    {
        public bool CompareDriveLetter(DrvInfo a0) { throw new NotImplementedException(); }
        public bool CompareDriveLetter(string a0) { throw new NotImplementedException(); }
        public DriveInfo GetBaseDriveInfo() { throw new NotImplementedException(); }
        public string DriveLetter { get; set; }
    }
}
