// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Core
{
    public static class WriteLogCloudHandler
    {
        public static void AddActivitylog(string a0, bool a1, bool a2) { }
        public static void AddCloudCdpActivitylog(string a0, bool a1, bool a2) { }
    }
}
