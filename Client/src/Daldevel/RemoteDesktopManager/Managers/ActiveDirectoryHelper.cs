using Daldevel.NetworkManagement.LDAP;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// What the Active Directory console views share: the error message of a failed LDAP call, the
    /// canonical form of a distinguished name and the escaping of a value put into one.
    /// </summary>
    public static class ActiveDirectoryHelper
    {
        public static void ShowLDAPErrorMessage(LDAPResult result)
        {
            UIManager.ShowErrorMessage(result.ErrorMessage, $"{(global::System.DirectoryServices.Protocols.ResultCode)result.ResultCode} ({result.ResultCode})");
        }

        /// <summary>Keeps the value after each "name=" and joins them with dots ("CN=a,DC=corp,DC=com" gives "a.corp.com").</summary>
        public static string ConvertToCanonicalName(string dn)
        {
            var parts = dn.Split(',');
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = parts[i].Substring(parts[i].IndexOf('=') + 1);
            }

            return string.Join(".", parts);
        }

        /// <summary>Escapes the characters a distinguished name's value can't hold as they are ("a,b" gives "a\,b").</summary>
        public static string EscapeDNValue(string value)
        {
            var sb = new System.Text.StringBuilder();
            for (var i = 0; i < value.Length; i++)
            {
                var c = value[i];
                if (",+\"\\<>;=".IndexOf(c) >= 0 || (i == 0 && (c == ' ' || c == '#')) || (i == value.Length - 1 && c == ' '))
                {
                    sb.Append('\\');
                }

                sb.Append(c);
            }

            return sb.ToString();
        }

        /// <summary>The index of the first comma that ends a distinguished name's first part (an escaped "\," doesn't), or -1.</summary>
        public static int IndexOfRdnSeparator(string dn)
        {
            for (var i = 0; i < dn.Length; i++)
            {
                if (dn[i] == '\\')
                {
                    i++;
                }
                else if (dn[i] == ',')
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
