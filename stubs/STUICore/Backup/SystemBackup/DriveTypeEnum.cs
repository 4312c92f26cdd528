// Stand-in for the backup engine's system backup (STUICore.Backup.SystemBackup): the kinds of drive the backup engine tells apart (BkpDrvInfo.Type, dashboard and Pulse values).
namespace STUICore.Backup.SystemBackup
{
    public static class DriveTypeEnum
    {
        public const long Internal = 1;

        public const long Fixed = 2;

        public const long ExternalHardDrive = 3;

        public const long USBKey = 4;

        public const long Media = 5;

        public const long Network = 6;

        public const long fixedType = Fixed;

        public const long removableType = USBKey;
    }
}
