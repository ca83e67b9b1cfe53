/*
 * Turns a parsed Bitwarden CSV export into connections. GetMapping picks the column names
 * depending on whether the first header column is "collections", and Import walks each row,
 * reading values through that mapping. Import builds a credential connection for "login" rows and
 * a secure-note data entry for "note" rows. The local SetGroup helper uses GetGroup to place each
 * connection in its group, adding clones to the shared results list for extra comma-separated
 * groups. AffectCustomFields and ExtractOTPFromString parse the multi-line fields column and the
 * TOTP URI. Short or empty rows raise SkipCount, rows that throw raise ErrorCount, and the loop
 * moves on to the next row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// Specialized CSV password importer for Bitwarden password manager exports.
    /// Handles the unique CSV format and field mappings used by Bitwarden exports.
    /// </summary>
    public sealed class BitwardenCsvImporter : CsvPasswordImporter
    {
        /// <summary>
        /// Initializes a new instance of the BitwardenCsvImporter class.
        /// </summary>
        /// <param name="context">The import execution context</param>
        public BitwardenCsvImporter(ICsvPasswordImporterExecutionContext context) : base(context)
        {
        }

        /// <summary>
        /// Imports connections from a Bitwarden CSV export file.
        /// </summary>
        /// <param name="csv">The parsed CSV data</param>
        /// <param name="connectionType">The base connection type to create for each entry</param>
        /// <param name="baseGroup">The base group path to use for imported connections</param>
        /// <returns>An array of connections created from the CSV data</returns>
        public Connection[] Import(Csv csv, ConnectionType connectionType, string baseGroup)
        {
            if (csv == null)
            {
                // A null Csv yields an empty result without any message, unlike the no-rows case
                // below.
                return [];
            }

            if (csv.Rows.Length == 0)
            {
                // A file with a header but no data rows is reported to the user before an empty
                // array is returned.
                context.ShowErrorMessage(string.Format(MsgResources.UnableToLoadTheData));
                return [];
            }
            // Bitwarden CSV exports can have different header formats
            // Check if the first column is "collections" (newer format) or "folder" (older format)
            string[] header = null;
            // Decides which column the row type is read from below: column 1 when collections
            // comes first, column 2 otherwise. It uses the same test as GetMapping, so both agree
            // on the layout.
            bool hasCollectionsColumn = false;

            if (csv.Header != null && csv.Header.Length > 0)
            {
                header = csv.Header;
                hasCollectionsColumn = header[0].Equals("collections", StringComparison.InvariantCultureIgnoreCase);
            }

            // A null header reaches GetMapping as null and gets the folder mapping.
            CsvImportMapping mapping = GetMapping(header);

            var results = new List<Connection>();

            // A local function so it can capture csv, mapping, baseGroup and results. It must run
            // after the connection is filled in, because clones for extra groups copy its state at
            // that moment.
            void SetGroup(CsvRow csvRow, Connection connection)
            {
                // The group value may name several groups separated by commas; a combined value
                // that splits into Work and Home puts the connection in Work and a clone in Home.
                var groups = GetGroup(csvRow, csv.Header, mapping.GroupFieldName, baseGroup)
                        .Split(',');

                connection.Group = groups.IsNullOrEmpty() ? string.Empty : groups.First();


                if (groups.Length > 1)
                {
                    //Duplicate the connection into all groups
                    var additionalGroups = groups[1..];

                    foreach (var group in additionalGroups)
                    {
                        // Clones are added to results before the original, which the caller adds
                        // after SetGroup returns, so extra-group copies come before the
                        // first-group entry in the output.
                        Connection duplicatedConnection = connection.Clone();
                        duplicatedConnection.Group = group;
                        results.Add(duplicatedConnection);
                    }
                }
            }

            // One-based counter of the current data row, used in the error log and in default note
            // names.
            int row = 0;
            foreach (CsvRow csvRow in csv.Rows)
            {
                row++;
                try
                {
                    CsvRow newRow = TransformCsvFormat(csvRow);

                    // Rows with fewer values than header columns are counted as skipped; this also
                    // keeps GetGroup's index into Values within range.
                    if (newRow.Values.Length < csv.Header.Length)
                    {
                        SkipCount++;
                        continue;
                    }

                    // Read once here because both the login and the note branch use it.
                    string customFieldsFieldValue = GetData(newRow, csv.Header, mapping.CustomFieldsFieldName);
                    // The type comes from a fixed position in the raw row; any value other than
                    // login or note matches no case, so such rows are neither added nor counted.
                    string type = hasCollectionsColumn ? csvRow.Values[1] : csvRow.Values[2];

                    switch (type)
                    {
                        case "login":
                            {
                                // A null instance breaks out of the switch, dropping the row
                                // without touching SkipCount.
                                Connection connection = context.CreateConnectionInstance(connectionType);
                                if (connection == null)
                                {
                                    break;
                                }

                                connection.Name = GetData(newRow, csv.Header, mapping.NameFieldName);
                                connection.Description = GetData(newRow, csv.Header, mapping.DescriptionFieldName);
                                connection.HostUserName = GetData(newRow, csv.Header, mapping.UserNameFieldName);
                                connection.HostDomain = GetData(newRow, csv.Header, mapping.DomainFieldName);
                                connection.HostPassword = GetData(newRow, csv.Header, mapping.PasswordFieldName);

                                connection.OTP.Key = ExtractOTPFromString(GetData(newRow, csv.Header, mapping.OtpFieldName));

                                if (!string.IsNullOrEmpty(connection.OTP.Key))
                                {
                                    // The source mode changes only when a key was found, so
                                    // entries without TOTP keep their default mode.
                                    connection.OTP.SourceMode = CredentialSourceMode.PasswordEntry;
                                }

                                connection.OpenEmbedded = true;

                                if (!string.IsNullOrEmpty(customFieldsFieldValue))
                                {
                                    // Each line of the fields column becomes one custom field,
                                    // assigned by AffectCustomFields.
                                    string[] customFields = customFieldsFieldValue.Split(Separators.CrLFCrAndLf);
                                    AffectCustomFields(connection, customFields);
                                }

                                // Web Login
                                if (connectionType == ConnectionType.WebBrowser)
                                {
                                    string url = GetData(newRow, csv.Header, mapping.UrlFieldName);

                                    // Several URIs arrive joined by commas: for a.com,b.com,c.com
                                    // the first becomes HostUrl and the other two become
                                    // equivalent URLs compared by base.
                                    if (url.Contains(','))
                                    {
                                        string[] splittedUrl = url.Split(',');

                                        List<EquivalentUrlItem> equivalentUrlItemList = new List<EquivalentUrlItem>();

                                        connection.HostUrl = splittedUrl[0];

                                        for (int i = 1; i < splittedUrl.Length; i++)
                                        {
                                            EquivalentUrlItem urlItem = new EquivalentUrlItem();
                                            urlItem.Url = splittedUrl[i];
                                            urlItem.CompareType = BrowserExtensionLinkerCompareType.Base;
                                            equivalentUrlItemList.Add(urlItem);
                                        }

                                        connection.Web.EquivalentUrlItems = equivalentUrlItemList.ToArray();
                                    }
                                    else
                                    {
                                        // A single URI is stored as the browser URL instead of
                                        // HostUrl.
                                        connection.WebBrowserUrl = url;
                                    }
                                }

                                if (string.IsNullOrEmpty(connection.Name))
                                {
                                    // Unnamed entries fall back to the browser URL for web
                                    // connections and to the user name otherwise.
                                    connection.Name = connectionType == ConnectionType.WebBrowser
                                        ? connection.WebBrowserUrl
                                        : connection.HostUserName;
                                }

                                // If nothing identifying remains, the row counts as skipped; the
                                // continue leaves the switch and moves the foreach to the next
                                // row, so SetGroup and Add are never reached.
                                if (string.IsNullOrEmpty(connection.Name) &&
                                    string.IsNullOrEmpty(connection.Description) &&
                                    string.IsNullOrEmpty(connection.DataEntry.WebUserName) &&
                                    string.IsNullOrEmpty(connection.DataEntry.WebDomain) &&
                                    string.IsNullOrEmpty(connection.DataEntry.WebPassword) &&
                                    string.IsNullOrEmpty(connection.DataEntry.Url)
                                    )
                                {
                                    SkipCount++;
                                    continue;
                                }

                                SetGroup(newRow, connection);
                                results.Add(connection);
                            }
                            break;
                        case "note":
                            {
                                // Notes become secure-note data entries whatever connection type
                                // the caller asked for, and the notes column holds the note body.
                                Connection connection = context.CreateConnectionInstance(ConnectionType.DataEntry);
                                if (connection == null)
                                {
                                    break;
                                }

                                connection.Name = GetData(newRow, csv.Header, mapping.NameFieldName);
                                connection.ConnectionType = ConnectionType.DataEntry;
                                connection.DataEntry.ConnectionTypes.Add(new DataEntryConnectionTypeInfo(DataEntryConnectionType.SecureNote, string.Empty));
                                connection.DataEntry.SecureNoteType = SecureNoteType.RichText;

                                // SecureNotes
                                connection.DataEntry.SecureNoteRtf = GetData(newRow, csv.Header, mapping.DescriptionFieldName);

                                if (!string.IsNullOrEmpty(customFieldsFieldValue))
                                {
                                    string[] customFields = customFieldsFieldValue.Split(Separators.CrLFCrAndLf);
                                    AffectCustomFields(connection, customFields);
                                }

                                connection.OpenEmbedded = true;

                                // A note with neither a name nor a body is skipped and counted.
                                if (string.IsNullOrEmpty(connection.Name) &&
                                    string.IsNullOrEmpty(connection.DataEntry.SecureNoteRtf)
                                    )
                                {
                                    SkipCount++;
                                    continue;
                                }

                                if (string.IsNullOrEmpty(connection.Name))
                                {
                                    // Nameless notes get the localized secure-notes label followed
                                    // by a number derived from the row counter.
                                    connection.Name = $"{UIResources.lblSecureNotes} {row + 1}";
                                }

                                SetGroup(newRow, connection);
                                results.Add(connection);
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // An exception in any row is counted and logged together with its row number,
                    // and the remaining rows are still imported.
                    ErrorCount++;
                    context.LogSilentError(ex);
                    context.LogSilentError("Import error at row " + row);
                }
            }

            return results.ToArray();
        }

        /// <summary>
        /// The two mappings differ only in the group column. It is folder unless the first header
        /// column equals collections, ignoring case; a null or empty header gets the folder
        /// mapping.
        /// </summary>
        protected override CsvImportMapping GetMapping(string[] csvHeader)
        {
            if (csvHeader.IsNullOrEmpty() || !csvHeader[0].Equals("collections", StringComparison.InvariantCultureIgnoreCase))
            {
                // Original format: folder first
                return new CsvImportMapping(
                     groupFieldName: "folder",
                     nameFieldName: "name",
                     urlFieldName: "login_uri",
                     userNameFieldName: "login_username",
                     passwordFieldName: "login_password",
                     descriptionFieldName: "notes",
                     customFieldsFieldName: "fields",
                     otpFieldName: "login_totp"
                     );
            }
            else
            {
                return new CsvImportMapping(
                    groupFieldName: "collections",
                    nameFieldName: "name",
                    urlFieldName: "login_uri",
                    userNameFieldName: "login_username",
                    passwordFieldName: "login_password",
                    descriptionFieldName: "notes",
                    customFieldsFieldName: "fields",
                    otpFieldName: "login_totp"
                    );
            }
        }

        /// <summary>
        /// Does nothing for a null connection or an empty list; otherwise the lines fill the fixed
        /// custom field slots first and overflow into CustomFieldEntities.
        /// </summary>
        private static void AffectCustomFields(Connection connection, string[] customFields)
        {
            if (connection == null || customFields == null || customFields.Length < 1)
            {
                return;
            }

            var customFieldEntities = new List<CustomFieldEntity>();

            for (int i = 0; i < customFields.Length; i++)
            {
                // A limit of 2 splits only at the first colon, so 'PIN: 1234' gives the title PIN
                // and the value ' 1234' with the leading space kept, and colons inside the value
                // survive.
                string[] titleValue = customFields[i].Split(new[] { ':' }, 2);
                string title = titleValue[0];
                // A line without a colon has no second part, so its value is left empty.
                string value = titleValue.Length > 1 ? titleValue[1] : string.Empty;

                switch (i)
                {
                    case 0:
                        connection.MetaInformation.CustomField1Title = title;
                        connection.MetaInformation.SetCustomField1ValueOrSensitive(value);
                        continue;
                    case 1:
                        connection.MetaInformation.CustomField2Title = title;
                        connection.MetaInformation.SetCustomField2ValueOrSensitive(value);
                        continue;
                    case 2:
                        connection.MetaInformation.CustomField3Title = title;
                        connection.MetaInformation.SetCustomField3ValueOrSensitive(value);
                        continue;
                    case 3:
                        connection.MetaInformation.CustomField4Title = title;
                        connection.MetaInformation.SetCustomField4ValueOrSensitive(value);
                        continue;
                    case 4:
                        connection.MetaInformation.CustomField5Title = title;
                        connection.MetaInformation.SetCustomField5ValueOrSensitive(value);
                        continue;
                }

                // The first argument is passed as false for every overflow field.
                var metaInformation = new CustomFieldEntity(
                    false,
                    title,
                    value
                    );

                customFieldEntities.Add(metaInformation);
            }

            // The entity array is replaced rather than appended to, and it is empty when there are
            // five lines or fewer.
            connection.MetaInformation.CustomFieldEntities = customFieldEntities.ToArray();
        }

        /// <summary>
        /// Returns baseGroup combined with the row's value in the column named tag, matching header
        /// names with quotes removed and case ignored. A null baseGroup counts as empty, and an
        /// empty tag or a missing column gives baseGroup alone.
        /// </summary>
        private static string GetGroup(CsvRow csvRow, string[] header, string tag, string baseGroup)
        {
            if (baseGroup == null)
            {
                baseGroup = string.Empty;
            }

            if (string.IsNullOrEmpty(tag))
            {
                return baseGroup;
            }

            for (int i = 0; i < header.Length; i++)
            {
                // If a tag appears more than once in the header, the first matching column wins.
                if (StringUtils.RemoveQuotes(header[i]).Equals(tag, StringComparison.InvariantCultureIgnoreCase))
                {
                    return FileUtils.Combine(baseGroup, StringUtils.RemoveQuotes(csvRow.Values[i]));
                }
            }

            return baseGroup;
        }

        private string ExtractOTPFromString(string otpData)
        {
            try
            {
                if (string.IsNullOrEmpty(otpData) || !otpData.Contains("secret="))
                {
                    return string.Empty;
                }

                string[] split = otpData.Split(["secret="], StringSplitOptions.None);

                if (split.Length <= 1)
                {
                    return string.Empty;
                }

                return split[1].Contains('&') ? split[1].Split(new[] { '&' }, 2)[0] : split[1];
            }
            catch (Exception ex)
            {
                // Any parsing failure is logged at debug level only and treated as having no OTP
                // key.
                context.LogDebug(ex);
                return string.Empty;
            }
        }
    }
}
