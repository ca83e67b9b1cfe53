/*
 * Groups small business-layer helpers that share no state. It holds a cursor over a string that
 * peeks, reads and seeks, and returns '\0' whenever the position is outside the text. It also
 * holds a result type that combines a list of blocking connections with a view flag, and
 * converters that turn DataTable rows into connection log, history, usage and login entities. The
 * rest are database-creation settings, extension methods that forward to BusinessHelper,
 * credential and data-entry field lookups with fallbacks, a snapshot and restore of per-connection
 * working values, and a query string builder that reads properties by reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Cursor over a fixed string: the Peek methods never move it, the Read methods move it past
    /// what they return, and Seek places it anywhere without limits; '\0' marks out-of-range, so a
    /// '\0' inside the source cannot be told apart from the end.
    /// </summary>
    public sealed class PasswordGeneratorCharStream
    {
        public PasswordGeneratorCharStream(String source)
        {
            _source = source;
        }

        private readonly string _source;
        /// <summary>
        /// Seek can push this below zero or past the end, which is why every accessor checks both
        /// bounds before indexing.
        /// </summary>
        private int _position = 0;

        /// <summary>
        /// Returns the character at the cursor without consuming it, or '\0' outside the text; for
        /// source "ab" at position 2 the result is '\0'.
        /// </summary>
        public char PeekChar()
        {
            if (_position < 0)
                return '\0';
            if (_position >= _source.Length)
                return '\0';
            return _source[_position];
        }

        /// <summary>
        /// Scans with a local copy of the position, so skipped whitespace is not consumed; for "
        /// x" at position 0 it returns 'x' and the position stays 0. Only space, tab, CR and LF
        /// count as whitespace.
        /// </summary>
        public char PeekChar(bool skipWhiteSpace)
        {
            if (!skipWhiteSpace)
                return PeekChar();

            int pos = _position;
            while (true)
            {
                // pos only grows from its start, so a negative cursor returns '\0' at once instead
                // of scanning.
                if (pos < 0)
                    return '\0';
                if (pos >= _source.Length)
                    return '\0';
                char value = _source[pos];
                if (value != ' ' && value != '\t' && value != '\r' && value != '\n')
                    return value;

                pos++;
            }
        }

        /// <summary>
        /// Advances only when a character is actually returned; out of range it gives '\0' and
        /// leaves the position as is, so repeated reads at the end keep giving '\0'.
        /// </summary>
        public char ReadChar()
        {
            if (_position < 0)
                return '\0';
            if (_position >= _source.Length)
                return '\0';

            var value = _source[_position];
            _position++;
            return value;
        }

        /// <summary>
        /// Consumes the whitespace as well as the character returned; for " \tz" at 0 it reads ' ',
        /// '\t', then 'z' and leaves the position at 3.
        /// </summary>
        public char ReadChar(bool skipWhiteSpace)
        {
            if (!skipWhiteSpace)
                return ReadChar();

            char value;
            do
            {
                value = ReadChar();
            }
            while (value == ' ' || value == '\t' || value == '\r' || value == '\n');

            return value;
        }

        /// <summary>
        /// Sets the cursor with no clamping; on "abc", End with -1 gives position 2, so the next
        /// ReadChar returns 'c'. An unrecognised origin leaves the position unchanged.
        /// </summary>
        public void Seek(System.IO.SeekOrigin seekOrigin, int seek)
        {
            switch (seekOrigin)
            {
                case System.IO.SeekOrigin.Begin:
                    this._position = seek;
                    return;
                case System.IO.SeekOrigin.Current:
                    this._position = this._position + seek;
                    return;
                case System.IO.SeekOrigin.End:
                    this._position = this._source.Length + seek;
                    return;
                default:
                    return;
            }
        }
    }

    /// <summary>
    /// Holds an edit check as a list of connections plus a view flag; any entry in the list means
    /// editing is not allowed.
    /// </summary>
    public class CanEditResult
    {
        List<Connection> _canEditList;
        public List<Connection> CanEditList
        {
            get { return _canEditList; }
            set { _canEditList = value; }
        }

        private bool _canView;
        public bool CanView
        {
            get { return _canView; }
            set { _canView = value; }
        }

        public bool CanEdit
        {
            // Null and empty lists both count as editable; a single entry makes this false.
            get
            {
                 return CanEditList == null ||  CanEditList.Count <= 0;
            }
        }

        public bool Result
        {
            
            // True only when CanEdit and CanView both hold; a list with one connection and canView
            // true gives false.
            get
            {
                if (CanEdit)
                    return CanView;
                return false;
            }
        }
        public CanEditResult(List<Connection> canEditList, bool canView)
        {
            CanEditList = canEditList;
            this.CanView = canView;
        }
    }

    /// <summary>
    /// Builds entities from ADO.NET tables; a null table gives an empty array or list rather than
    /// null.
    /// </summary>
    public static class LogConverterHelper
    {
        /// <summary>
        /// Each row gets a new entity filled by its own FromDataRow, in table row order.
        /// </summary>
        public static ConnectionHistoryEntity[] ToConnectionHistoryEntities(DataTable dataTable)
        {
            if (dataTable == null)
            {
                return new ConnectionHistoryEntity[0];
            }

            List<ConnectionHistoryEntity> array = new List<ConnectionHistoryEntity>();

            foreach (DataRow dr in dataTable.Rows)
            {
                ConnectionHistoryEntity o = new ConnectionHistoryEntity();
                o.FromDataRow(dr);

                array.Add(o);
            }

            return array.ToArray();
        }

        public static ConnectionLogEntity[] ToConnectionLogEntities(DataTable dataTable)
        {
            if (dataTable == null)
            {
                return new ConnectionLogEntity[0];
            }

            List<ConnectionLogEntity> array = new List<ConnectionLogEntity>();

            foreach (DataRow dr in dataTable.Rows)
            {
                ConnectionLogEntity o = new ConnectionLogEntity();
                o.FromDataRow(dr);

                array.Add(o);
            }

            return array.ToArray();
        }

        /// <summary>The log entries the include test accepts (all of them when it is null).</summary>
        public static ConnectionLogEntity[] ToConnectionLogEntities(DataTable dataTable, Func<ConnectionLogEntity, bool> include)
        {
            // The filter runs after every row is converted, so rejected rows are still built; a
            // null table still yields an empty array.
            return include == null ? ToConnectionLogEntities(dataTable) : ToConnectionLogEntities(dataTable).Where(include).ToArray();
        }

        public static ConnectionLastUsageEntity[] ToConnectionLastUsageEntities(DataTable dataTable)
        {
            if (dataTable == null)
            {
                return new ConnectionLastUsageEntity[0];
            }

            List<ConnectionLastUsageEntity> array = new List<ConnectionLastUsageEntity>();

            foreach (DataRow dr in dataTable.Rows)
            {
                ConnectionLastUsageEntity o = new ConnectionLastUsageEntity();
                o.FromDataRow(dr);

                array.Add(o);
            }

            return array.ToArray();
        }

        /// <summary>
        /// Copies field by field from the row wrapper; MessageType, ConnectionID, StartDateTime and
        /// StartDateTimeUTC are only assigned when present, so a missing value leaves the entity's
        /// own default in place, while every other field is assigned directly.
        /// </summary>
        public static ConnectionLogEntity ToConnectionLogEntity(ConnectionLogRow connectionLogRow)
        {
            var entity = new ConnectionLogEntity();

            entity.ID = connectionLogRow.ID;
            entity.Username = connectionLogRow.Username;
            entity.MachineName = connectionLogRow.MachineName;
            entity.Message = connectionLogRow.Message;
            if (connectionLogRow.MessageType != null)
            {
                entity.MessageType = connectionLogRow.MessageType;
            }
            entity.ConnectionName = connectionLogRow.ConnectionName;
            if (connectionLogRow.ConnectionID != null)
            {
                entity.ConnectionID = connectionLogRow.ConnectionID.Value;
            }
            if (connectionLogRow.StartDateTime != null)
            {
                entity.StartDateTime = connectionLogRow.StartDateTime.Value;
            }
            if (connectionLogRow.StartDateTimeUTC != null)
            {
                entity.StartDateTimeUTC = connectionLogRow.StartDateTimeUTC.Value;
            }
            entity.ActiveTime = connectionLogRow.ActiveTime;
            entity.EndDateTime = connectionLogRow.EndDateTime;
            entity.EndDateTimeUTC = connectionLogRow.EndDateTimeUTC;
            entity.GroupName = connectionLogRow.GroupName;
            entity.Cost = connectionLogRow.Cost;
            entity.Comment = connectionLogRow.Comment;
            entity.Prompt = connectionLogRow.Prompt;
            entity.Data = connectionLogRow.Data;
            entity.SecurityGroup = connectionLogRow.SecurityGroup;
            entity.SupportClose = connectionLogRow.SupportClose;
            entity.OpenMode = connectionLogRow.OpenMode;
            entity.CloseMode = connectionLogRow.CloseMode;
            entity.HostName = connectionLogRow.HostName;
            entity.IsEmbedded = connectionLogRow.IsEmbedded;
            entity.ClosePrompt = connectionLogRow.ClosePrompt;
            entity.Status = connectionLogRow.Status;
            entity.ActivityDuration = connectionLogRow.ActivityDuration;
            entity.LoggedUserName = connectionLogRow.LoggedUserName;
            entity.Application = connectionLogRow.Application;
            entity.Version = connectionLogRow.Version;
            entity.ConnectionTypeName = connectionLogRow.ConnectionTypeName;
            entity.ConnectionUsername = connectionLogRow.ConnectionUsername;
            entity.Details = connectionLogRow.Details;
            entity.DetailsID = connectionLogRow.DetailsID;
            entity.RepositoryID = connectionLogRow.RepositoryID;
            entity.TicketNumber = connectionLogRow.TicketNumber;
            return entity;
        }

        /// <summary>
        /// Unlike ToConnectionLogEntities, this goes through the ConnectionLogRow wrapper and
        /// ToConnectionLogEntity rather than the entity's FromDataRow, and returns a List.
        /// </summary>
        public static List<ConnectionLogEntity> ToLogEntryEntityList(DataTable logEntriesData)
        {
            if (logEntriesData == null)
                return new List<ConnectionLogEntity>();

            var rows = logEntriesData.Rows;
            var list = new List<ConnectionLogEntity>();

            foreach (DataRow row in rows)
            {
                var logEntryEntity = ToConnectionLogEntity(new ConnectionLogRow(row));
                list.Add(logEntryEntity);
            }

            return list;
        }

        /// <summary>
        /// Does not check for null; the row is handed straight to FromDataRow.
        /// </summary>
        public static LoginAttemptEntity ToLoginAttemptEntity(DataRow dataRow)
        {
            var loginAttempt = new LoginAttemptEntity();

            loginAttempt.FromDataRow(dataRow);

            return loginAttempt;
        }
    }

    /// <summary>
    /// Options for a new database; only IsLockedDownByDefault and EnablePwnedCheckByDefault start
    /// true, and the rest start false.
    /// </summary>
    public class CreateDatabaseSettings
    {
        public CreateDatabaseSettings()
        {
            IsLockedDownByDefault = true;
            EnablePwnedCheckByDefault = true;
        }

        private bool _enableVirtualGroups;
        private bool _enableLocalTemplate;
        private bool _enableLocalPasswordTemplate;
        private bool _enableSubConnection;
        private bool _enablePwnedCheckByDefault;
        private bool _UseLegacySecurity;
        private bool _isLockedDownByDefault;

        public bool AllowVirtualGroups
        {
            get { return _enableVirtualGroups; }
            set { _enableVirtualGroups = value; }
        }

        public bool AllowLocalTemplates
        {
            get { return _enableLocalTemplate; }
            set { _enableLocalTemplate = value; }
        }
        public bool AllowLocalPasswordTemplates
        {
            get { return _enableLocalPasswordTemplate; }
            set { _enableLocalPasswordTemplate = value; }
        }
        public bool AllowSubConnection
        {
            get { return _enableSubConnection; }
            set { _enableSubConnection = value; }
        }
        public bool EnablePwnedCheckByDefault
        {
            get { return _enablePwnedCheckByDefault; }
            set { _enablePwnedCheckByDefault = value; }
        }

        public bool IsLockedDownByDefault
        {
            get { return _isLockedDownByDefault; }
            set { _isLockedDownByDefault = value; }
        }

        public bool UseLegacySecurity
        {
            get { return _UseLegacySecurity; }
            set { _UseLegacySecurity = value; }
        }
    }

    /// <summary>
    /// The first five members are extension wrappers that pass their arguments unchanged to
    /// BusinessHelper, so their behaviour lives there.
    /// </summary>
    public static class ConnectionBusinessHelper
    {
        public static string BuildHost(this string host, int port) => BusinessHelper.BuildHost(host, port);

        public static int ExtractPort(this string address, int defaultValue = -1) => BusinessHelper.ExtractPort(address, defaultValue);

        public static string TrimPort(this string address) => BusinessHelper.TrimPort(address);

        public static DateTime? GetStartDate(this DateFilter dateFilter, DateTime? customStartDate = null) => BusinessHelper.GetStartDate(dateFilter, customStartDate);

        public static DateTime? GetEndDate(this DateFilter dateFilter, DateTime? customEndDateTime = null) => BusinessHelper.GetEndDate(dateFilter, customEndDateTime);

        /// <summary>
        /// Picks the password field that matches the credential type; those provider fields are
        /// returned as stored. Any other type falls back to Credentials.Password, with null turned
        /// into an empty string.
        /// </summary>
        public static string GetCredentialHostPassword(Connection connection)
        {
            switch (connection.Credentials.CredentialType)
            {
                case CredentialResolverConnectionType.OnePassword:
                    return connection.Credentials.OnePasswordDatabasePassword;
                case CredentialResolverConnectionType.AuthAnvilPasswordServer:
                    return connection.Credentials.AuthAnvilPasswordServerPassword;
                case CredentialResolverConnectionType.LastPass:
                    return connection.Credentials.LastPassPassword;
                case CredentialResolverConnectionType.PassPortal:
                    return connection.Credentials.PassPortalPassword;
                case CredentialResolverConnectionType.ZohoPassword:
                    return connection.Credentials.ZohoVaultPassword;
                case CredentialResolverConnectionType.Dashlane:
                    return connection.Credentials.DashlanePassword;
                case CredentialResolverConnectionType.PasswordBox:
                    return connection.Credentials.PasswordBoxPassword;
                default:
                    break;
            }

            // Turns a null general password into an empty string so callers of the fallback path
            // always get a string.
            if (string.IsNullOrEmpty(connection.Credentials.Password))
                return string.Empty;

            return connection.Credentials.Password;
        }

        /// <summary>
        /// Returns an empty string for a null connection or any type other than DataEntry, so
        /// callers need no type check of their own.
        /// </summary>
        public static string GetDataEntryHost(Connection connection)
        {
            if (connection == null || connection.ConnectionType != ConnectionType.DataEntry)
                return string.Empty;

            return connection.DataEntry.Host;
        }

        /// <summary>
        /// Domain wins when it is non-empty; otherwise WebDomain is returned as stored, even if it
        /// is itself null or empty.
        /// </summary>
        public static string GetDataEntryHostDomain(Connection connection)
        {
            if (connection == null || connection.ConnectionType != ConnectionType.DataEntry)
                return string.Empty;

            var domain = connection.DataEntry.Domain;

            if (!string.IsNullOrEmpty(domain))
                return domain;

            return connection.DataEntry.WebDomain;
        }

        /// <summary>
        /// Returns the first non-empty password in a fixed order: Password, WebPassword, POP3,
        /// IMAP, SMTP, wireless network, then base station. For example, an empty Password with
        /// WebPassword set returns WebPassword.
        /// </summary>
        public static string GetDataEntryHostPassword(Connection connection)
        {
            if (connection == null || connection.ConnectionType != ConnectionType.DataEntry)
                return string.Empty;

            if (!string.IsNullOrEmpty(connection.DataEntry.Password))
                return connection.DataEntry.Password;

            if (!string.IsNullOrEmpty(connection.DataEntry.WebPassword))
                return connection.DataEntry.WebPassword;

            if (!string.IsNullOrEmpty(connection.DataEntry.EmailPOP3Password))
                return connection.DataEntry.EmailPOP3Password;

            if (!string.IsNullOrEmpty(connection.DataEntry.EmailIMAPPassword))
                return connection.DataEntry.EmailIMAPPassword;

            if (!string.IsNullOrEmpty(connection.DataEntry.EmailSMTPPassword))
                return connection.DataEntry.EmailSMTPPassword;

            if (!string.IsNullOrEmpty(connection.DataEntry.WifiWirelessNetworkPassword))
                return connection.DataEntry.WifiWirelessNetworkPassword;

            if (!string.IsNullOrEmpty(connection.DataEntry.WifiBaseStationPassword))
                return connection.DataEntry.WifiBaseStationPassword;

            return string.Empty;
        }

        /// <summary>
        /// Same first-non-empty rule for the login name: UserName, then WebUserName, then Email,
        /// else an empty string.
        /// </summary>
        public static string GetDataEntryHostUserName(Connection connection)
        {
            if (connection == null || connection.ConnectionType != ConnectionType.DataEntry)
                return string.Empty;

            if (!string.IsNullOrEmpty(connection.DataEntry.UserName))
                return connection.DataEntry.UserName;

            if (!string.IsNullOrEmpty(connection.DataEntry.WebUserName))
                return connection.DataEntry.WebUserName;

            if (!string.IsNullOrEmpty(connection.DataEntry.Email))
                return connection.DataEntry.Email;

            return string.Empty;
        }

        /// <summary>
        /// Returns only the host part of the main URL, without scheme, port or path. A non-browser
        /// connection gives an empty string, but a URL that cannot be parsed gives null, so callers
        /// must handle both.
        /// </summary>
        public static string GetWebBrowserHost(Connection connection)
        {
            if (connection == null || connection.ConnectionType != ConnectionType.WebBrowser)
                return string.Empty;

            try
            {
                // The Uri constructor throws on null, empty or relative strings; the bare catch
                // turns any such failure into null.
                var uri = new Uri(connection.WebBrowserUrlMain);
                return uri.Host;
            }
            catch
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Tags a policy with a description and category; the two flags default to true when not given.
    /// </summary>
    public class PolicyDefinitionAttribute : Attribute
    {
        public PolicyDefinitionAttribute(string description, string category, bool isPvm = true, bool isRdm = true)
        {
            Category = category;
            Description = description;
            IsRDM = isRdm;
            IsPVM = isPvm;
        }

        public string Category { get; set; }

        public string Description { get; set; }

        public bool IsPVM { get; set; }

        public bool IsRDM { get; set; }
    }

    /// <summary>
    /// Takes a snapshot of per-connection working values such as prepared credentials, jump
    /// settings, tag and group, so Restore can put them back later. The constructor needs a
    /// non-null connection with Tools set.
    /// </summary>
    public class ConnectionSubData
    {
        public string GroupMain { get; private set; }

        public JumpConnection Jump { get; set; }

        public JumpCommand JumpCommand { get; set; }

        public string PreparedDomain { get; set; }

        public string PreparedPassword { get; set; }

        public string PreparedUserName { get; set; }

        public string QuickConnectValue { get; private set; }

        public object Tag { get; private set; }

        public ConnectionSubData(Connection connection)
        {
            this.QuickConnectValue = connection.QuickConnectValue;
            this.Tag = connection.Tag;
            this.GroupMain = connection.GroupMain;
            this.PreparedDomain = connection.Tools.PreparedDomain;
            this.PreparedPassword = connection.Tools.PreparedPassword;
            this.PreparedUserName = connection.Tools.PreparedUserName;
            this.JumpCommand = connection.JumpCommand;
            this.Jump = connection.Jump;
        }

        /// <summary>
        /// Writes back the same eight values that the constructor captured; a null connection is
        /// ignored rather than thrown on.
        /// </summary>
        public void Restore(Connection connection)
        {
            if (connection == null)
                return;

            connection.QuickConnectValue = this.QuickConnectValue;
            connection.Tag = this.Tag;
            connection.GroupMain = this.GroupMain;
            connection.Tools.PreparedDomain = this.PreparedDomain;
            connection.Tools.PreparedPassword = this.PreparedPassword;
            connection.Tools.PreparedUserName = this.PreparedUserName;
            connection.JumpCommand = this.JumpCommand;
            connection.Jump = this.Jump;
        }
    }


    /// <summary>
    /// Has only a parameterless constructor, so it carries the base default message and no inner
    /// exception.
    /// </summary>
    public class NoInternetException : Exception
    {
        public NoInternetException() : base() { }
    }

    [AngularModelGenerator]
    public class QueryArguments
    {
        public QueryArguments()
        {

        }

        /// <summary>
        /// A null argument gives an empty string; otherwise the result always starts with "?", even
        /// when no property produces a pair.
        /// </summary>
        public static string ToQueryString(QueryArguments args)
        {
            if (args == null)
                return string.Empty;
            
            var parameters = new List<KeyValuePair<string, string>>();
            
            // Reads the public properties of the runtime type, so properties added in subclasses
            // are included; reflection does not guarantee their order.
            foreach (PropertyInfo propertyInfo in args.GetType().GetProperties())
            {
                var value = propertyInfo.GetValue(args, null);
                var name = propertyInfo.Name;

                if (value != null)
                {
                    // Strings are handled before the IEnumerable test because a string is itself
                    // enumerable and would otherwise be split into single characters.
                    string valueString = value as string;
                    
                    if(valueString == null)
                    {
                        // Collections become repeated keys: Ids holding 1 and 2 gives
                        // "Ids=1&Ids=2". Null or empty elements are dropped, and continue skips
                        // the single-value path.
                        IEnumerable asEnumerable = value as IEnumerable;
                        if (asEnumerable != null)
                        {
                            foreach (var e in asEnumerable)
                            {
                                if(e != null)
                                {
                                    var es = e.ToString();

                                    if(!string.IsNullOrEmpty(es))
                                        parameters.Add(new KeyValuePair<string, string>(name, es));
                                }
                            }
                            
                            continue;
                        }
                        else
                        {
                            // Other values use ToString, so a bool becomes "True" or "False", an
                            // enum gives its name, and dates follow the current culture.
                            valueString = value.ToString();
                        }
                    }

                    // Empty or null text adds no pair, so unset string properties vanish from the
                    // query.
                    if(!string.IsNullOrEmpty(valueString))
                        parameters.Add(new KeyValuePair<string, string>(name, valueString));
                }
            }

            // Only values are escaped with Uri.EscapeDataString; names are used as they are, so a
            // Name value of "a b" becomes "?Name=a%20b".
            return "?" + string.Join("&", parameters.Select(c => c.Key + "=" + Uri.EscapeDataString(c.Value)));
        }

        /// <summary>
        /// Virtual so subclasses can change the output; by default it passes this instance to the
        /// static builder.
        /// </summary>
        public virtual string ToQueryString()
        {
            return ToQueryString(this);
        }
    }
}
