// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Core
{
    public static class MuiManagement
    {
        public static bool IsSetMuiLanguageRunning() { throw new NotImplementedException(); }
        public static void SetMuiLanguage() { }
    }
}
