// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Core
{
    public static class PathHelper
    {
        public static string GetInstallationPath() { throw new NotImplementedException(); }
        public static string GetStCommonAppDataPath() { throw new NotImplementedException(); }
        public static string GetUserPath() { throw new NotImplementedException(); }
    }
}
