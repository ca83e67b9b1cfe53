using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Expands the variables written in an entry's fields: entry variables ($HOST$, $USERNAME$, ...) from the
    /// entry, global ones ($CURRENT_USER$) from the session, and environment variables (%NAME%). A name that is
    /// not a known variable is left as written.
    /// </summary>
    public static class VariableManager
    {
        public const string HostVariable = "$HOST$";
        public const string HostWithoutDomainVariable = "$HOST_WITHOUT_DOMAIN$";
        public const string HostParentVariable = "$PARENT_HOST$";
        public const string NameVariable = "$NAME$";
        public const string GroupVariable = "$GROUP$";
        public const string UserNameVariable = "$USERNAME$";
        public const string DomainVariable = "$DOMAIN$";
        public const string CurrentUserVariable = "$CURRENT_USER$";

        private static readonly Regex VariablePattern = new Regex(@"\$[A-Z][A-Z0-9_]*\$", RegexOptions.Compiled);

        public static void Initialize()
        {
        }

        /// <summary>
        /// The global and environment variables; entry variables are left as written.
        /// </summary>
        public static string ExpandVariables(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            return ExpandEnvironmentVariables(Replace(value, GetGlobalVariables(), false));
        }

        public static string ExpandEnvironmentVariables(string value)
        {
            return string.IsNullOrEmpty(value) ? value : Environment.ExpandEnvironmentVariables(value);
        }

        public static string FormatGlobal(string value) => ExpandVariables(value);

        /// <summary>
        /// The entry's variables for showing or opening it; with isUri the values are escaped for a link.
        /// </summary>
        public static string FormatAddhoc(string value, bool isUri, Connection connection) => ReplaceVariables(value, isUri, true, connection);

        public static string ReplaceVariables(string value, Connection connection) => ReplaceVariables(value, false, false, connection);

        /// <summary>
        /// The entry's, the global and the environment variables. The host of an entry whose host is itself
        /// written with variables is taken as written, so that expansion never loops.
        /// </summary>
        public static string ReplaceVariables(string value, bool isUri, bool isAddhoc, Connection connection, ConnectionEngine engine = null)
        {
            if (string.IsNullOrEmpty(value) || value.IndexOf('$') < 0 && value.IndexOf('%') < 0)
            {
                return value;
            }

            var variables = GetGlobalVariables();
            if (connection != null)
            {
                foreach (var pair in GetConnectionVariables(connection))
                {
                    variables[pair.Key] = pair.Value;
                }
            }

            return ExpandEnvironmentVariables(Replace(value, variables, isUri));
        }

        /// <summary>
        /// The host up to its first dot ("server.example.com" gives "server"); an IP address is kept whole.
        /// </summary>
        public static string GetHostWithoutDomain(string host)
        {
            if (string.IsNullOrEmpty(host) || IPAddress.TryParse(host, out _))
            {
                return host;
            }

            int dot = host.IndexOf('.');
            return dot < 0 ? host : host.Substring(0, dot);
        }

        private static Dictionary<string, string> GetGlobalVariables()
        {
            return new Dictionary<string, string>(StringComparer.Ordinal)
            {
                [CurrentUserVariable] = Environment.UserName,
            };
        }

        private static Dictionary<string, string> GetConnectionVariables(Connection connection)
        {
            string host = connection.GetHost() ?? string.Empty;
            return new Dictionary<string, string>(StringComparer.Ordinal)
            {
                [HostVariable] = host,
                [HostWithoutDomainVariable] = GetHostWithoutDomain(host),
                [HostParentVariable] = connection.Parent?.GetHost() ?? string.Empty,
                [NameVariable] = connection.Name ?? string.Empty,
                [GroupVariable] = connection.Group ?? string.Empty,
                [UserNameVariable] = connection.UserName ?? string.Empty,
                [DomainVariable] = connection.Domain ?? string.Empty,
            };
        }

        private static string Replace(string value, Dictionary<string, string> variables, bool isUri)
        {
            return VariablePattern.Replace(value, match =>
            {
                if (!variables.TryGetValue(match.Value, out var replacement))
                {
                    return match.Value;
                }

                return isUri ? Uri.EscapeDataString(replacement) : replacement;
            });
        }
    }
}
