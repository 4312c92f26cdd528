// Working replacement for the product's STUICore library, which is not available (STUICore.Core): the program's registry values, kept under HKCU\Software\WeldeVia (Mono keeps the registry in files on Linux).
// Plain values are strings, DWORD values are written as REG_DWORD, secure values are encrypted for the current user.
namespace STUICore.Core
{
    using System;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Security.Cryptography;
    using System.Text;
    using Microsoft.Win32;

    public static class RegistryHelper
    {
        public const string KeyPath = @"Software\WeldeVia";

        public static string ReadInRegistryDataSafe(string name)
        {
            try
            {
                using (var key = Registry.CurrentUser.OpenSubKey(KeyPath))
                {
                    var value = key == null ? null : key.GetValue(name);
                    return value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static void WriteInRegistryDataSafe(string name, string value)
        {
            Write(name, value ?? string.Empty, RegistryValueKind.String);
        }

        public static void WriteDWORDInRegistryDataSafe(string name, ValueType value)
        {
            Write(name, unchecked((int)Convert.ToUInt32(value, CultureInfo.InvariantCulture)), RegistryValueKind.DWord);
        }

        public static void DeleteInRegistryDataSafe(string name)
        {
            try
            {
                using (var key = Registry.CurrentUser.OpenSubKey(KeyPath, true))
                {
                    if (key != null)
                    {
                        key.DeleteValue(name, false);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public static void WriteSecureInRegistryDataSafe(string name, SecureString value)
        {
            var pointer = Marshal.SecureStringToGlobalAllocUnicode(value);
            try
            {
                var clear = Encoding.UTF8.GetBytes(Marshal.PtrToStringUni(pointer));
                Write(name, ProtectedData.Protect(clear, null, DataProtectionScope.CurrentUser), RegistryValueKind.Binary);
            }
            catch (Exception)
            {
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }

        public static string ReadSecureInRegistryDataSafe(string name)
        {
            try
            {
                using (var key = Registry.CurrentUser.OpenSubKey(KeyPath))
                {
                    var value = key == null ? null : key.GetValue(name) as byte[];
                    return value == null
                        ? string.Empty
                        : Encoding.UTF8.GetString(ProtectedData.Unprotect(value, null, DataProtectionScope.CurrentUser));
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private static void Write(string name, object value, RegistryValueKind kind)
        {
            try
            {
                using (var key = Registry.CurrentUser.CreateSubKey(KeyPath))
                {
                    key.SetValue(name, value, kind);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
