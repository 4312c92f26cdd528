// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.DashBoard
{
    public static class DashBoardInfoHandler
    {
        public static DashBoardInfo GetDashBoardInfo() { throw new NotImplementedException(); }
        public static void InitFile() { }
        public static void SaveDashBoardInfo(DashBoardInfo a0) { }
    }
}
