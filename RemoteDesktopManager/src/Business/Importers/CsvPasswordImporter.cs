/*
 * Turns parsed CSV rows into Connection objects, either one entry per row (Import) or credential
 * entries that hold password lists grouped by name and group (ImportPasswordList). Both paths
 * start the same way: when the subclass declares no header, the columns from GetDynamicHeader are
 * installed, and then the subclass's GetMapping chooses which column feeds each field. Each row
 * then passes through TransformCsvFormat, and its values are looked up by header name through
 * GetData. ParseCount, SkipCount and ErrorCount are reset once a mapping is found and describe
 * only the latest run. An exception in one row is logged and counted, and the loop moves on to the
 * next row.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Daldevel.Protocols.SshClient;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    public abstract class CsvPasswordImporter
    {
        /// <summary>
        /// Holds the header name for each target field. A null or empty name makes GetData return
        /// an empty string, so an unmapped field imports as blank.
        /// </summary>
        public class CsvImportMapping
        {
            /// <summary>
            /// This form leaves GroupFieldName and DomainFieldName null, so imported rows keep the
            /// current group and get an empty domain.
            /// </summary>
            public CsvImportMapping(string nameFieldName, string urlFieldName, string userNameFieldName,
                string passwordFieldName, string descriptionFieldName)
            {
                PasswordFieldName = passwordFieldName;
                UserNameFieldName = userNameFieldName;
                NameFieldName = nameFieldName;
                UrlFieldName = urlFieldName;
                DescriptionFieldName = descriptionFieldName;
            }

            /// <summary>
            /// The argument order here (group first, domain after user name) differs from the
            /// five-argument form, so callers must match it exactly.
            /// </summary>
            public CsvImportMapping(string groupFieldName, string nameFieldName, string urlFieldName,
                string userNameFieldName, string domainFieldName, string passwordFieldName,
                string descriptionFieldName)
            {
                DescriptionFieldName = descriptionFieldName;
                NameFieldName = nameFieldName;
                GroupFieldName = groupFieldName;
                PasswordFieldName = passwordFieldName;
                UrlFieldName = urlFieldName;
                UserNameFieldName = userNameFieldName;
                DomainFieldName = domainFieldName;
            }

            public string DescriptionFieldName { get; private set; }

            public string DomainFieldName { get; private set; }

            public string GroupFieldName { get; private set; }

            public string NameFieldName { get; private set; }
            public string PasswordFieldName { get; private set; }

            public string UrlFieldName { get; private set; }

            public string UserNameFieldName { get; private set; }
        }

        /// <summary>
        /// Number of rows in the latest run whose processing threw; those rows produce no output.
        /// </summary>
        public int ErrorCount { get; private set; }

        /// <summary>
        /// Virtual so subclasses can change the quote character; the base default is a double
        /// quote.
        /// </summary>
        public virtual char EscapeCharacter

        {
            get { return '"'; }
        }

        /// <summary>
        /// When false, both import methods install GetDynamicHeader's columns on the Csv and pass a
        /// null header to GetMapping.
        /// </summary>
        public virtual bool HasHeader
        {
            get { return true; }
        }

        /// <summary>
        /// In Import this counts connections produced; in ImportPasswordList it counts password
        /// items, which can exceed the number of connections returned.
        /// </summary>
        public int ParseCount { get; private set; }

        public virtual char Separator
        {
            get { return ','; }
        }

        /// <summary>
        /// Counts rows with fewer values than header columns, plus rows the branch checks find
        /// empty.
        /// </summary>
        public int SkipCount { get; private set; }

        /// <summary>
        /// Matches the tag against each header case-insensitively, with quotes stripped from both
        /// sides, and returns the row value at the same index. Example: header ["\"Name\"", "URL"]
        /// with tag "name" gives Values[0]. With duplicate headers the first match wins. An empty
        /// tag or no match gives an empty string, never null.
        /// </summary>
        public static string GetData(CsvRow csvRow, string[] header, string tag)
        {
            if (string.IsNullOrEmpty(tag))
            {
                return string.Empty;
            }

            for (int i = 0; i < header.Length; i++)
            {
                if (string.Equals(header[i].RemoveQuotes(), tag.RemoveQuotes(), StringComparison.OrdinalIgnoreCase))
                {
                    return csvRow.Values[i].RemoveQuotes();
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// dataEntry picks between credential entries and data-entry entries;
        /// dataEntryConnectionType then selects the Web, Software or remote-desktop layout.
        /// </summary>
        public Connection[] Import(Csv csv, bool dataEntry, DataEntryConnectionType dataEntryConnectionType)
        {
            if (csv == null)
            {
                return Array.Empty<Connection>();
            }

            // The dynamic header is set before the row check, so the Csv's header is populated
            // even when the file turns out to have no rows.
            if (!HasHeader)
            {
                csv.SetHeader(GetDynamicHeader());
            }

            if (csv.Rows.Length == 0)
            {
                UIService.ShowErrorMessage(string.Format(MsgResources.UnableToLoadTheData), false);
                return new Connection[0];
            }

            // Stays null when no header is declared or the declared header is empty, so GetMapping
            // must accept null.
            string[] header = null;

            if (HasHeader)
            {
                if (csv.Header.Length != 0)
                {
                    header = csv.Header;
                }
            }

            var mapping = GetMapping(header);

            // A null mapping aborts before the counters are reset, so they still hold the previous
            // run's values.
            if (mapping == null)
            {
                return Array.Empty<Connection>();
            }


            var connectionList = new List<Connection>();

            this.ParseCount = 0;
            this.ErrorCount = 0;
            this.SkipCount = 0;
            var lineNumber = 0;

            foreach (CsvRow row in csv.Rows)
            {
                // Counted before the try block, so every row, including skipped ones, advances the
                // 1-based number used in the error log.
                lineNumber++;

                try
                {
                    var transformedRow = this.TransformCsvFormat(row);
                    // Skipping short rows also keeps the index that GetData reads from Values
                    // within range.
                    if (transformedRow.Values.Length < csv.Header.Length)
                    {
                        this.SkipCount++;
                        continue;
                    }

                    // The instance is created untyped; each branch below sets its own
                    // ConnectionType.
                    var conn = Managers.ConnectionManager.CreateConnectionInstance(ConnectionType.None);
                    conn.Name = GetData(transformedRow, csv.Header, mapping.NameFieldName);
                    conn.Description = GetData(transformedRow, csv.Header, mapping.DescriptionFieldName);

                    if (dataEntry)
                    {
                        if (dataEntryConnectionType == DataEntryConnectionType.Web)
                        {
                            conn.ConnectionType = ConnectionType.Web;
                            conn.Web.UserName = GetData(transformedRow, csv.Header, mapping.UserNameFieldName);
                            conn.Web.Domain = GetData(transformedRow, csv.Header, mapping.DomainFieldName);
                            conn.Web.Password = GetData(transformedRow, csv.Header, mapping.PasswordFieldName);
                            conn.WebBrowserUrl = GetData(transformedRow, csv.Header, mapping.UrlFieldName);
                            conn.OpenEmbedded = true;

                            // The URL is used as the name before the emptiness test, so a row that
                            // has only a URL is kept.
                            if (string.IsNullOrEmpty(conn.Name)) conn.Name = conn.WebBrowserUrl;

                            // A row is dropped only when every mapped web field is empty.
                            if (string.IsNullOrEmpty(conn.Name) && string.IsNullOrEmpty(conn.Description) &&
                                string.IsNullOrEmpty(conn.Web.UserName) && string.IsNullOrEmpty(conn.Web.Domain) &&
                                string.IsNullOrEmpty(conn.Web.Password) && string.IsNullOrEmpty(conn.WebBrowserUrl))
                            {
                                this.SkipCount++;
                                continue;
                            }
                        }
                        else if (dataEntryConnectionType == DataEntryConnectionType.Software)
                        {
                            // The Software layout reuses columns: Name becomes the software, Url
                            // the version, and Password the serials. A row without a software name
                            // is skipped.
                            conn.DataEntry.Software = GetData(transformedRow, csv.Header, mapping.NameFieldName);
                            conn.DataEntry.SoftwareVersion = GetData(transformedRow, csv.Header, mapping.UrlFieldName);
                            conn.DataEntry.SoftwareUserName =
                                GetData(transformedRow, csv.Header, mapping.UserNameFieldName);
                            conn.DataEntry.SoftwareSerials =
                                GetData(transformedRow, csv.Header, mapping.PasswordFieldName);

                            if (string.IsNullOrEmpty(conn.DataEntry.Software))
                            {
                                this.SkipCount++;
                                continue;
                            }

                            conn.Encrypt = true;
                            conn.ConnectionType = ConnectionType.DataEntry;
                            var datatypeInfo = new DataEntryConnectionTypeInfo(DataEntryConnectionType.Software,
                                string.Empty);
                            conn.DataEntry.ConnectionTypes.Add(datatypeInfo);
                        }
                        else
                        {
                            // Any data-entry type other than Web or Software is imported as a
                            // remote-desktop data entry.
                            conn.ConnectionType = ConnectionType.DataEntry;
                            conn.DataEntry.ConnectionTypes.Add(new DataEntryConnectionTypeInfo(
                                DataEntryConnectionType.RemoteDesktop, string.Empty));
                            conn.DataEntry.UserName = GetData(transformedRow, csv.Header, mapping.UserNameFieldName);
                            conn.DataEntry.Domain = GetData(transformedRow, csv.Header, mapping.DomainFieldName);
                            conn.DataEntry.Password = GetData(transformedRow, csv.Header, mapping.PasswordFieldName);
                            conn.DataEntry.Url = GetData(transformedRow, csv.Header, mapping.UrlFieldName);
                            conn.OpenEmbedded = true;

                            if (string.IsNullOrEmpty(conn.Name)) conn.Name = conn.DataEntry.Url;

                            if (string.IsNullOrEmpty(conn.Name) && string.IsNullOrEmpty(conn.Description) &&
                                string.IsNullOrEmpty(conn.DataEntry.UserName) &&
                                string.IsNullOrEmpty(conn.DataEntry.Domain) &&
                                string.IsNullOrEmpty(conn.DataEntry.Password) &&
                                string.IsNullOrEmpty(conn.DataEntry.Url))
                            {
                                this.SkipCount++;
                                continue;
                            }
                        }
                    }
                    else
                    {
                        // The default path builds a credential connection, again falling back to
                        // the URL for the name.
                        conn.ConnectionType = ConnectionType.Credential;
                        conn.Credentials.UserName = GetData(transformedRow, csv.Header, mapping.UserNameFieldName);
                        conn.Credentials.Domain = GetData(transformedRow, csv.Header, mapping.DomainFieldName);
                        conn.Credentials.Password = GetData(transformedRow, csv.Header, mapping.PasswordFieldName);
                        conn.Url = GetData(transformedRow, csv.Header, mapping.UrlFieldName);

                        if (string.IsNullOrEmpty(conn.Name)) conn.Name = conn.Url;

                        // The URL is not part of this test, but a URL-only row already has its
                        // name set from the URL and so is kept.
                        if (string.IsNullOrEmpty(conn.Name) && string.IsNullOrEmpty(conn.Description) &&
                            string.IsNullOrEmpty(conn.Credentials.UserName) &&
                            string.IsNullOrEmpty(conn.Credentials.Domain) &&
                            string.IsNullOrEmpty(conn.Credentials.Password))
                        {
                            this.SkipCount++;
                            continue;
                        }
                    }

                    // Only kept rows reach this point; GetGroup places them under the main
                    // window's current group.
                    conn.Group = GetGroup(transformedRow, csv.Header, mapping.GroupFieldName);
                    connectionList.Add(conn);
                    this.ParseCount++;
                }
                catch (Exception ex)
                {
                    // The exception and the row number are logged without a message box, and the
                    // loop continues with the next row.
                    this.ErrorCount++;
                    LogManager.LogSilentError(ex);
                    LogManager.LogSilentError($"Import error at row {lineNumber}");
                }
            }

            return connectionList.ToArray();
        }

        /// <summary>
        /// Rows that share the same group and name are merged into one credential connection whose
        /// PasswordList holds one item per row. Example: rows (G, "Srv", u1) and (G, "Srv", u2)
        /// give one connection with two items, and ParseCount is 2.
        /// </summary>
        public Connection[] ImportPasswordList(Csv csv)
        {
            if (csv == null)
            {
                return Array.Empty<Connection>();
            }

            if (!this.HasHeader)
            {
                csv.SetHeader(this.GetDynamicHeader());
            }

            if (csv.Rows.Length == 0)
            {
                UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToLoadTheData));
                return new Connection[0];
            }

            string[] header = null;

            if (this.HasHeader)
            {
                if (csv.Header.Length != 0)
                {
                    header = csv.Header;
                }
            }

            var mapping = this.GetMapping(header);

            if (mapping == null)
            {
                return Array.Empty<Connection>();
            }


            var connectionList = new List<Connection>();

            this.ParseCount = 0;
            this.ErrorCount = 0;
            this.SkipCount = 0;
            var lineNumber = 0;

            foreach (CsvRow row in csv.Rows)
            {
                try
                {
                    lineNumber++;

                    var transformedRow = this.TransformCsvFormat(row);
                    if (transformedRow.Values.Length < csv.Header.Length)
                    {
                        this.SkipCount++;
                        continue;
                    }

                    var pwdRaw = new PasswordListItem();
                    // Each item gets a fresh GUID, so importing the same file twice yields
                    // distinct ids.
                    pwdRaw.Id = Guid.NewGuid().ToString();
                    pwdRaw.Host = GetData(transformedRow, csv.Header, mapping.UrlFieldName);
                    pwdRaw.User = GetData(transformedRow, csv.Header, mapping.UserNameFieldName);
                    pwdRaw.Domain = GetData(transformedRow, csv.Header, mapping.DomainFieldName);
                    pwdRaw.Password = GetData(transformedRow, csv.Header, mapping.PasswordFieldName);
                    // Only the description is URL-decoded; the other fields are used as read.
                    pwdRaw.Description = GetData(transformedRow, csv.Header, mapping.DescriptionFieldName).UrlDecode();

                    // Here the group is the raw column value, not combined with the current group
                    // as in Import.
                    var group = GetData(transformedRow, csv.Header, mapping.GroupFieldName);
                    var name = GetData(transformedRow, csv.Header, mapping.NameFieldName);

                    // Linear search with exact, case-sensitive comparison. Rows whose group and
                    // name are both empty all merge into one connection.
                    var conn = connectionList.FirstOrDefault(x => x.Group == group && x.Name == name);
                    if (conn == null)
                    {
                        conn = ConnectionManager.CreateConnectionInstance(ConnectionType.Credential);
                        conn.Credentials.CredentialType = CredentialResolverConnectionType.PasswordList;
                        conn.Name = name;
                        conn.Group = group;

                        connectionList.Add(conn);
                    }

                    // The array is reassigned, because AddToArray returns a result that must be
                    // stored back.
                    conn.Credentials.PasswordList = conn.Credentials.PasswordList.AddToArray(pwdRaw);
                    this.ParseCount++;
                }
                catch (Exception ex)
                {
                    this.ErrorCount++;
                    LogManager.LogSilentError(ex);
                    LogManager.LogSilentError($"Import error at row {lineNumber}");
                }
            }

            return connectionList.ToArray();
        }

        /// <summary>
        /// Runs before the length check, so an override can reshape or pad a row's values; the base
        /// returns the row unchanged.
        /// </summary>
        public virtual CsvRow TransformCsvFormat(CsvRow row)
        {
            return row;
        }

        /// <summary>
        /// Receives null when there is no header. Returning null makes the import return an empty
        /// array.
        /// </summary>
        protected abstract CsvImportMapping GetMapping(string[] csvHeader);

        /// <summary>
        /// Base implementation supplies no columns; subclasses with HasHeader false override it.
        /// </summary>
        protected virtual string[] GetDynamicHeader()
        {
            return new string[0];
        }

        /// <summary>
        /// Without a tag or a matching column, returns the main window's current group. Otherwise
        /// joins that group with the row value through FileUtils.Combine; for example, current
        /// group "Servers" and value "Linux" are combined into one nested path.
        /// </summary>
        private static string GetGroup(CsvRow csvRow, string[] header, string tag)
        {
            if (string.IsNullOrEmpty(tag))
            {
                return ((IConnectionSource)UIManager.FrmMain).CurrentGroup;
            }

            for (int i = 0; i < header.Length; i++)
            {
                // Unlike GetData, only the header side has its quotes removed; the tag is compared
                // as given.
                if (string.Equals(header[i].RemoveQuotes(), tag, StringComparison.OrdinalIgnoreCase))
                {
                    return FileUtils.Combine(((IConnectionSource)UIManager.FrmMain).CurrentGroup, csvRow.Values[i].RemoveQuotes());
                }
            }

            return ((IConnectionSource)UIManager.FrmMain).CurrentGroup;
        }
    }
}
