// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Backup.Cdp
{
    public static class WriteLogCdpHandler
    {
        public static void AddActivitylog(string a0, bool a1, bool a2) { }
    }
}
