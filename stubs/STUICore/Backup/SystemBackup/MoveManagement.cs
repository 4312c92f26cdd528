// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Backup.SystemBackup
{
    public static class MoveManagement
    {
        public static MoveInfo LoadMoveInfos() { throw new NotImplementedException(); }
    }
}
