// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUICore.Backup.SystemBackup;

namespace STUIComponents.SystemBackup
{
    public class LocalBackupHandler
    {
        public LocalBackupHandler() { }
        public void CancelBackup() { }
        public void CreateRecoveryPoint() { }
        public object DeleteAllRecoveryPoint(BkpDrvInfo a0) { throw new NotImplementedException(); }
        public void DeleteRecoveryPoint(string a0, int a1) { }
        public void GetAvailableFsbLocation() { }
        public void GetFsbLocation() { }
        public void MoveFsb() { }
        public void SetMoveInfo(BkpDrvInfo a0, BkpDrvInfo a1) { }
        public void SetMoveInfoToRescueDisk(string a0, string a1) { }
        public bool TargetMoveDriveIsReady() { throw new NotImplementedException(); }
        public void UnRegisterImage(string a0) { }
        public Action<ErrorCode> BackupDoneFunc { get; set; }
        public Action<string> BackupFileReportFunc { get; set; }
        public Action<int> BackupProgressFunc { get; set; }
        public Action<bool, List<BkpDrvInfo>, bool?, long?> GetAvailableLocationsDoneFunc { get; set; }
        public LocalBackupHandler.GetFsbLocationDoneFunction GetFsbLocationDoneFunc { get; set; }
        public Action<ErrorCode> MoveEndFunc { get; set; }
        public Action<int> MoveProgressFunc { get; set; }
        public string OobeMsg { get; set; }
        public object SysDiskFilePath { get; set; }
        public string SystemBackupMsg { get; set; }
        public static void CreateNewRepoChain() { }
        public static void CreateXmlFileForArchiving(BkpDrvInfo a0) { }
        public static bool IsRepoChainOnDrive(BkpDrvInfo a0) { throw new NotImplementedException(); }
        public static void RegisterRecoveryPointsCd(BkpDrvInfo a0, int a1) { }
        public static void RenameOldRepoChainOnDrive(BkpDrvInfo a0) { }

        public delegate void GetFsbLocationDoneFunction(bool a0, BkpDrvInfo a1);
    }
}
