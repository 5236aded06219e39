using System;
using System.Security.Cryptography;
using System.Text;

namespace LORLALIN.Tools
{
    /// <summary>
    /// Text protected for the current user (DPAPI, CurrentUser scope), kept as Base64.
    /// </summary>
    public static class Security
    {
        public static string CurrentUserEncrypt(string text)
        {
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, DataProtectionScope.CurrentUser));
        }

        public static string CurrentUserDecrypt(string text)
        {
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(text), null, DataProtectionScope.CurrentUser));
        }
    }
}
