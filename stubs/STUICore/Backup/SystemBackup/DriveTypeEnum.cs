// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Backup.SystemBackup
{
    public static class DriveTypeEnum
    {
        public static object ExternalHardDrive { get; set; }
        public static object Fixed { get; set; }
        public static long Internal { get; set; }
        public static object Media { get; set; }
        public static object Network { get; set; }
        public static long USBKey { get; set; }
        public static long fixedType { get; set; }
        public static long removableType { get; set; }
    }
}
