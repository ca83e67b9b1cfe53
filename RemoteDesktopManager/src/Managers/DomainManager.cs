using Daldevel.RemoteDesktopManager.Business;
using System;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class DomainManager
    {
        #region Methods

        public static bool ContainsDomain(string username)
        {
            if (String.IsNullOrEmpty(username))
            {
                return false;
            }

            return username.Contains(@"\") || username.Contains(@"@");
        }

        /// <summary>
        /// The name is left alone when no domain is given or when it already carries one past its
        /// first character. Otherwise any leading separator is trimmed, so "\bob" with "CORP"
        /// becomes "CORP\bob". A null userName with domain "CORP" yields "CORP\", because
        /// TrimDomain returns null and concatenation treats it as empty.
        /// </summary>
        public static string EnsureDomain(string userName, string domain)
        {
            if (String.IsNullOrEmpty(domain) || HasDomain(userName))
            {
                return userName;
            }

            return domain + @"\" + TrimDomain(userName);
        }

        public static string GetDomain(string userName)
        {
            if (String.IsNullOrEmpty(userName))
            {
                return String.Empty;
            }

            string username;
            string domain;
            if (SplitDomainAndUserName(userName, out username, out domain))
            {
                return domain;
            }

            return String.Empty;
        }

        public static string GetUserFullName(string domain, string username)
        {
            if (String.IsNullOrEmpty(domain))
            {
                return username;
            }

            if (String.IsNullOrEmpty(username))
            {
                return String.Empty;
            }

            if (ContainsDomain(username))
            {
                return username;
            }

            return domain + @"\" + username;
        }

        public static bool HasDomain(string userName)
        {
            if (String.IsNullOrEmpty(userName))
            {
                return false;
            }

            // The index must be greater than zero, so "\bob" and "@corp" report false even though
            // SplitDomainAndUserName would split them.
            return userName.IndexOfAny(new[] { '\\', '@' }) > 0;
        }

        public static string ReplaceDomain(string userName, string domain, ConnectionUserNameFormat usernameFormat)
        {
            string format = String.Empty;

            // A blank or whitespace-only domain returns userName unchanged for every format,
            // including User, so no trimming happens in that case.
            if (String.IsNullOrWhiteSpace(domain))
            {
                return userName;
            }

            switch (usernameFormat)
            {
                case ConnectionUserNameFormat.Default:
                    //nothing to do
                    return userName;
                // Placeholder {0} is the domain and {1} the user, matching the argument order
                // below: "bob" with "CORP" gives "CORP\bob" here and "bob@CORP" for UserAtDomain.
                case ConnectionUserNameFormat.DomainBackslashUser:
                    format = "{0}\\{1}";
                    break;
                case ConnectionUserNameFormat.UserAtDomain:
                    format = "{1}@{0}";
                    break;
                case ConnectionUserNameFormat.User:
                    return TrimDomain(userName);
            }

            // An enum value not listed above leaves format empty, and string.Format then returns
            // an empty string.
            if (!ContainsDomain(userName))
            {
                return string.Format(format, domain, userName);
            }

            // The old domain is stripped before formatting, so "OLD\bob" with "NEW" and
            // UserAtDomain becomes "bob@NEW" instead of nesting both domains.
            var username = TrimDomain(userName);
            return string.Format(format, domain, username);
        }

        /// <summary>
        /// As ReplaceDomain, with the formats that use the user's email address or principal name
        /// instead; either falls back to the plain user name when unknown.
        /// </summary>
        public static string ReplaceDomain(string userName, string domain, string email, string upn, ConnectionUserNameFormat usernameFormat)
        {
            // The domain argument is ignored for the principal-name and email formats, and their
            // fallback returns userName exactly as given, with no domain applied.
            switch (usernameFormat)
            {
                case ConnectionUserNameFormat.UPN:
                case ConnectionUserNameFormat.UserPrincipalDomain:
                    return String.IsNullOrEmpty(upn) ? userName : upn;
                case ConnectionUserNameFormat.UsernameAtAddress:
                    return String.IsNullOrEmpty(email) ? userName : email;
                default:
                    return ReplaceDomain(userName, domain, usernameFormat);
            }
        }

        public static bool SplitDomainAndUserName(string userName, out string splitUserName, out string splitDomain)
        {
            if (String.IsNullOrEmpty(userName))
            {
                splitUserName = String.Empty;
                splitDomain = String.Empty;
                return false;
            }

            int index = userName.IndexOf('@');

            if (index > -1)
            {
                splitUserName = userName.Substring(0, index);
                splitDomain = userName.Substring(index + 1, userName.Length - index - 1);
                return true;
            }

            index = userName.IndexOf('\\');

            if (index > -1)
            {
                splitDomain = userName.Substring(0, index);
                splitUserName = userName.Substring(index + 1, userName.Length - index - 1);
                return true;
            }

            // With no separator the whole input is the user name, and false tells the caller that
            // nothing was split.
            splitDomain = String.Empty;
            splitUserName = userName;
            return false;
        }

        public static string TrimDomain(string userName)
        {
            if (String.IsNullOrEmpty(userName))
            {
                return userName;
            }

            // Fast path: a name without any separator is returned without calling the parser.
            if (userName.IndexOfAny(new[] { '\\', '@' }) < 0)
            {
                return userName;
            }

            string username;
            string domain;
            if (SplitDomainAndUserName(userName, out username, out domain))
            {
                return username;
            }

            return userName;
        }

        #endregion
    }
}
