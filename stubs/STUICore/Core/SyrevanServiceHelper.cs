namespace STUICore.Core
{
    using System;

    public static class SyrevanServiceHelper
    {
        public enum Platform
        {
            X64,
            X86,
        }

        public static Platform GetPlatform()
        {
            return Environment.Is64BitOperatingSystem ? Platform.X64 : Platform.X86;
        }
    }
}
