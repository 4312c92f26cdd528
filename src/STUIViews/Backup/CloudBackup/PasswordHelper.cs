using System.Linq;
using System.Security;

namespace STUIViews.Backup.CloudBackup
{
    /// <summary>
    /// What the cloud account views compute from the passwords typed in their password boxes.
    /// </summary>
    internal static class PasswordHelper
    {
        private const int MinimumLength = 8;

        /// <summary>
        /// -1 when the password is shorter than 8 characters, otherwise the number of kinds of
        /// characters it mixes (lower case, upper case, digits, others) minus one: 0 (weak) to 3 (strong).
        /// </summary>
        internal static int SecurityScore(string password)
        {
            if (string.IsNullOrEmpty(password) || password.Length < MinimumLength)
            {
                return -1;
            }

            int kinds = 0;
            kinds += password.Any(char.IsLower) ? 1 : 0;
            kinds += password.Any(char.IsUpper) ? 1 : 0;
            kinds += password.Any(char.IsDigit) ? 1 : 0;
            kinds += password.Any(c => !char.IsLetterOrDigit(c)) ? 1 : 0;
            return kinds - 1;
        }

        internal static SecureString ToSecureString(string password)
        {
            var secure = new SecureString();
            foreach (char c in password ?? string.Empty)
            {
                secure.AppendChar(c);
            }

            return secure;
        }
    }
}
