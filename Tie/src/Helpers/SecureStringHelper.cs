/*
 * Converts between string and SecureString, passing null through unchanged in both directions.
 */
using System.Runtime.InteropServices;
using System.Security;
using Tie.Misc;

namespace Tie.Helpers
{
    public static class SecureStringHelper
    {
        public static SecureString FromString(string str)
        {
            if (str == null)
            {
                return null;
            }

            // An empty string yields an empty SecureString rather than null, and the result is
            // left writable.
            SecureString secureString = new SecureString();
            foreach (char c in str)
            {
                secureString.AppendChar(c);
            }

            return secureString;
        }

        public static string ToString(SecureString secureString)
        {
            if (secureString == null)
            {
                return null;
            }

            using SecureStringHandle handle = new SecureStringHandle(secureString);
            // The text is copied into a managed string before the using scope ends and the handle
            // zeroes and frees its unmanaged buffer.
            return Marshal.PtrToStringUni(handle.Value);
        }
    }
}
