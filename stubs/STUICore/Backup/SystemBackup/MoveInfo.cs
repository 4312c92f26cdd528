// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Backup.SystemBackup
{
    public class MoveInfo
    {
        public object SourcePath { get; set; }
        public object TargetPath { get; set; }
    }
}
