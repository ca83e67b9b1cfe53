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
        public const string DynamicPortVariable = "$DYNAMIC_PORT$";

        /// <summary>
        /// The variables VariableManager expands, each named without its dollar signs and described by its written form.
        /// </summary>
        public static VariableDefinition[] Variables { get; } = Array.ConvertAll(
            new[] { HostVariable, HostWithoutDomainVariable, HostParentVariable, NameVariable, GroupVariable, UserNameVariable, DomainVariable, CurrentUserVariable, DynamicPortVariable },
            v => new VariableDefinition(v.Trim('$'), v));

        /// <summary>Whether the value holds an import variable: one that the imported computer's name gives ($HOST$, $HOST_WITHOUT_DOMAIN$).</summary>
        public static bool HasImportVariables(string value)
        {
            return !string.IsNullOrEmpty(value) && (value.Contains(HostVariable) || value.Contains(HostWithoutDomainVariable));
        }

        /// <summary>Replaces the import variables of the value with the computer name and that name without its domain.</summary>
        public static string ReplaceImportVariables(string value, string computer)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            computer ??= string.Empty;
            return value.Replace(HostWithoutDomainVariable, GetHostWithoutDomain(computer)).Replace(HostVariable, computer);
        }

        private static readonly Regex VariablePattern = new Regex(@"\$[A-Z][A-Z0-9_]*\$", RegexOptions.Compiled);

        public static void Initialize()
        {
        }

        /// <summary>
        /// The global and environment variables; entry variables are left as written.
        /// </summary>
        public static string ExpandVariables(this string value)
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

        /// <summary>The entry's variables in a link (a URL field): the values are escaped for it.</summary>
        public static string FormatUri(string value, Connection connection) => FormatAddhoc(value, true, connection);

        public static string ReplaceVariables(string value, Connection connection) => ReplaceVariables(value, false, false, connection);

        /// <summary>The front end's engine-first form: the entry's variables are read through the engine given.</summary>
        public static string ReplaceVariables(ConnectionEngine engine, string value, Connection connection = null, int level = 0, bool includePassword = false, bool toClipboard = false)
            => ReplaceVariables(value, false, false, connection, engine);

        /// <summary>The front end's engine-first form for a link or an ad hoc value.</summary>
        public static string ReplaceVariables(ConnectionEngine engine, string value, bool isUri, bool isAddhoc, Connection connection, int level = 0, bool includePassword = false)
            => ReplaceVariables(value, isUri, isAddhoc, connection, engine);

        /// <summary>
        /// The form the managers call: without an entry, the global and environment variables only; with
        /// replaceConnectionVariables false, the entry's variables are left as written. The variables of this
        /// version hold no password and no clipboard form, so includePassword and toClipboard change nothing.
        /// </summary>
        public static string ReplaceVariables(string value, Connection connection = null, int level = 0, bool includePassword = false, ConnectionEngine engine = null,
            ConnectionEngine sessionDataResolver = null, bool toClipboard = false, bool replaceConnectionVariables = true)
            => ReplaceVariables(value, false, false, replaceConnectionVariables ? connection : null, engine ?? sessionDataResolver);

        /// <summary>
        /// The form with the level, password, clipboard and expression flags: this version's variables have no
        /// password, clipboard or expression form, so those change nothing.
        /// </summary>
        public static string ReplaceVariables(string value, bool isUri, bool isAddhoc, Connection connection, int level, bool includePassword, bool toClipboard, bool parseExpression)
            => ReplaceVariables(value, isUri, isAddhoc, connection);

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
        /// Only the variables that name the entry's parent (the host entry of a sub-entry), with the
        /// parent's values; the entry's own variables stay for its own expansion.
        /// </summary>
        public static string ReplaceParentVariables(string value, Connection connection, bool isAddhoc = false)
        {
            if (string.IsNullOrEmpty(value) || connection == null)
            {
                return value;
            }

            var variables = new Dictionary<string, string>(StringComparer.Ordinal)
            {
                [HostParentVariable] = connection.Parent?.GetHost() ?? string.Empty,
            };
            return Replace(value, variables, false);
        }

        public static string ReplaceParentVariables(ConnectionEngine engine, string value, Connection connection, bool isAddhoc = false)
            => ReplaceParentVariables(value, connection, isAddhoc);

        public static Connection ApplyVariables(Connection connection, int level = 0, bool includePassword = false)
            => ApplyVariables(false, false, connection, level, includePassword);

        /// <summary>
        /// The entries with their variables expanded (deep copies with the same IDs), for searching names and
        /// hosts as they are shown.
        /// </summary>
        public static List<Connection> ResolveAllConnections(IEnumerable<Connection> connections)
        {
            var result = new List<Connection>();
            foreach (var connection in connections ?? Array.Empty<Connection>())
            {
                result.Add(ApplyVariables(connection));
            }

            return result;
        }

        /// <summary>The current vault's entries with their variables expanded.</summary>
        public static List<Connection> ConnectionsVariableResolved() => ResolveAllConnections(ConnectionManager.Connections);

        /// <summary>
        /// The entry with the variables of its text fields and of its kind's settings expanded: a deep copy
        /// (same ID), or the entry itself with inPlace. Password fields are expanded only with includePassword.
        /// The entry's own values fill its variables, or another entry's when given (a tool's from its target).
        /// </summary>
        public static Connection ApplyVariables(bool toClipboard, bool inPlace, Connection connection, int level = 0, bool includePassword = false,
            bool replaceConnectionVariables = true, ConnectionEngine engine = null, ConnectionEngine sessionDataResolver = null, Connection otherVariablesSource = null)
        {
            if (connection == null)
            {
                return null;
            }

            var source = inPlace ? connection : connection.Clone(true, true);
            var variablesSource = otherVariablesSource ?? (replaceConnectionVariables ? connection : null);
            ApplyVariables(source, variablesSource, includePassword, engine ?? sessionDataResolver);
            foreach (var property in typeof(Connection).GetProperties())
            {
                if (typeof(BaseConnection).IsAssignableFrom(property.PropertyType) && property.GetIndexParameters().Length == 0 && property.CanRead)
                {
                    ApplyVariables(property.GetValue(source), variablesSource, includePassword, engine ?? sessionDataResolver);
                }
            }

            return source;
        }

        private static void ApplyVariables(object target, Connection variablesSource, bool includePassword, ConnectionEngine engine)
        {
            if (target == null)
            {
                return;
            }

            foreach (var property in target.GetType().GetProperties())
            {
                if (property.PropertyType != typeof(string) || !property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0
                    || property.GetSetMethod() == null || !includePassword && property.Name.Contains("Password", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                var value = (string)property.GetValue(target);
                var replaced = ReplaceVariables(value, false, false, variablesSource, engine);
                if (!string.Equals(value, replaced, StringComparison.Ordinal))
                {
                    property.SetValue(target, replaced);
                }
            }
        }

        /// <summary>
        /// The credentials an entry takes from another (linked) entry, with the variables written in them
        /// ("$HOST$\admin") read from the entry that uses them, the owner.
        /// </summary>
        public static CredentialsConnection ResolveLinkedOwnerVariables(CredentialsConnection credentials, Connection owner)
        {
            if (credentials != null && owner != null)
                ApplyVariables(credentials, owner, false, null);

            return credentials;
        }

        /// <summary>
        /// After the credentials of a linked credential entry were put on the entry: its user name and
        /// domain with the entry's variables expanded. An entry with its own credentials is returned as is.
        /// </summary>
        public static Connection ResolveLinkedCredentialVariables(Connection connection, Business.Connectors.Results.CredentialsResult credentialsResult)
        {
            if (connection == null || credentialsResult?.CredentialsConnection == null)
                return connection;

            var userName = ConnectionTypeManager.GetHostUserName(connection, false);
            var resolvedUserName = ReplaceVariables(userName, connection);
            if (resolvedUserName != userName)
                ConnectionTypeManager.SetHostUserName(connection, resolvedUserName);

            var domain = ConnectionTypeManager.GetHostDomain(connection, false);
            var resolvedDomain = ReplaceVariables(domain, connection);
            if (resolvedDomain != domain)
                ConnectionTypeManager.SetHostDomain(connection, resolvedDomain);

            return connection;
        }

        /// <summary>
        /// The entry (changed in place) with $DYNAMIC_PORT$ in its fields replaced by the port the VPN step
        /// gave it (HostPort).
        /// </summary>
        public static Connection ResolveDynamicPortVariable(Connection connection)
        {
            if (connection == null)
                return null;

            var variables = new Dictionary<string, string>(StringComparer.Ordinal) { [DynamicPortVariable] = connection.HostPort.ToString() };
            ReplaceInFields(connection, variables);
            foreach (var property in typeof(Connection).GetProperties())
            {
                if (typeof(BaseConnection).IsAssignableFrom(property.PropertyType) && property.GetIndexParameters().Length == 0 && property.CanRead)
                    ReplaceInFields(property.GetValue(connection), variables);
            }

            return connection;
        }

        private static void ReplaceInFields(object target, Dictionary<string, string> variables)
        {
            if (target == null)
                return;

            foreach (var property in target.GetType().GetProperties())
            {
                if (property.PropertyType != typeof(string) || !property.CanRead || property.GetSetMethod() == null || property.GetIndexParameters().Length > 0)
                    continue;

                var value = (string)property.GetValue(target);
                if (string.IsNullOrEmpty(value) || !value.Contains(DynamicPortVariable, StringComparison.Ordinal))
                    continue;

                property.SetValue(target, Replace(value, variables, false));
            }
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

        /// <summary>
        /// The Windows variables a path or command may use, each with an example of its value.
        /// </summary>
        public static EnvironmentVariable[] EnvironmentVariables { get; } =
        {
            new EnvironmentVariable { Name = "%ALLUSERSPROFILE%", Example = @"C:\ProgramData" },
            new EnvironmentVariable { Name = "%APPDATA%", Example = @"C:\Users\{username}\AppData\Roaming" },
            new EnvironmentVariable { Name = "%COMPUTERNAME%", Example = "{computername}" },
            new EnvironmentVariable { Name = "%HOMEDRIVE%", Example = "C:" },
            new EnvironmentVariable { Name = "%HOMEPATH%", Example = @"\Users\{username}" },
            new EnvironmentVariable { Name = "%LOCALAPPDATA%", Example = @"C:\Users\{username}\AppData\Local" },
            new EnvironmentVariable { Name = "%PROGRAMDATA%", Example = @"C:\ProgramData" },
            new EnvironmentVariable { Name = "%PROGRAMFILES%", Example = @"C:\Program Files" },
            new EnvironmentVariable { Name = "%SYSTEMDRIVE%", Example = "C:" },
            new EnvironmentVariable { Name = "%SYSTEMROOT%", Example = @"C:\Windows" },
            new EnvironmentVariable { Name = "%TEMP%", Example = @"C:\Users\{username}\AppData\Local\Temp" },
            new EnvironmentVariable { Name = "%USERDOMAIN%", Example = "{domain}" },
            new EnvironmentVariable { Name = "%USERNAME%", Example = "{username}" },
            new EnvironmentVariable { Name = "%USERPROFILE%", Example = @"C:\Users\{username}" },
            new EnvironmentVariable { Name = "%WINDIR%", Example = @"C:\Windows" },
        };

        /// <summary>
        /// This process's environment as a shell names it ($NAME), sorted by name, with each value.
        /// </summary>
        public static EnvironmentVariable[] UnixEnvironmentVariables
        {
            get
            {
                var variables = new List<EnvironmentVariable>();
                foreach (System.Collections.DictionaryEntry entry in Environment.GetEnvironmentVariables())
                {
                    variables.Add(new EnvironmentVariable { Name = "$" + entry.Key, Value = entry.Value as string });
                }

                variables.Sort((a, b) => string.CompareOrdinal(a.Name, b.Name));
                return variables.ToArray();
            }
        }
    }
}
