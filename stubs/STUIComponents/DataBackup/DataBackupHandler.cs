// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUICore.Backup.DataBackup;

namespace STUIComponents.DataBackup
{
    public class DataBackupHandler
    {
        public DataBackupHandler() { }
        public void CancelBackup() { }
        public void CreateBackup(ProfileInfo a0) { }
        public Action<ErrorCode, long> BackupEndFunc { get; set; }
        public Action<string> BackupFileReportFunc { get; set; }
        public Action<int> BackupProgressFunc { get; set; }
        public Action BackupStartFunc { get; set; }
        public static string GetBasePreselectionFilePath() { throw new NotImplementedException(); }
        public static string GetExclusionsFilePath() { throw new NotImplementedException(); }
    }
}
