// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using System.Security;

namespace STUICore.Core
{
    public static class RegistryHelper
    {
        public static void DeleteInRegistryDataSafe(string a0) { }
        public static string ReadInRegistryDataSafe(string a0) { throw new NotImplementedException(); }
        public static string ReadSecureInRegistryDataSafe(string a0) { throw new NotImplementedException(); }
        public static void WriteDWORDInRegistryDataSafe(string a0, ValueType a1) { }
        public static void WriteInRegistryDataSafe(string a0, string a1) { }
        public static void WriteSecureInRegistryDataSafe(string a0, SecureString a1) { }
    }
}
