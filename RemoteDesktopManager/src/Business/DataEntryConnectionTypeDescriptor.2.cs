/*
 * Base descriptor for data-entry connection kinds. It maps the stored type value to a
 * DataEntryConnectionType and supplies default HTML, XML and CSV export, type matching and display
 * naming, which subclasses override. Subclasses add clipboard actions to a protected list in their
 * constructors, and ClipboardCustomActions exposes that list as an array. Both protected copy
 * helpers follow one order: check that the sender is a custom action, refresh the entry, copy,
 * record the copy, then show a tray tooltip. GetCredentialInfo picks the credentials for export,
 * either from processed credentials or from the host fields.
 */
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Business
{
    public abstract class DataEntryConnectionTypeDescriptor : BaseConnectionTypeDescriptor, IConnectionTypeDescriptor<DataEntryConnectionType>
    {
        protected DataEntryConnectionTypeDescriptor(string name, DataEntryConnectionType connectionType, string svgName) : base(name, connectionType, svgName)
        {
        }

        public virtual DataEntryCategory Category => DataEntryCategory.Any;

        /// <summary>
        /// A new array is built from the list on every read, so callers get a snapshot that later
        /// list changes do not alter.
        /// </summary>
        public ConnectionCustomAction[] ClipboardCustomActions => ClipboardCustomActionList.ToArray();

        public DataEntryConnectionType ConnectionType
        {
            // TypeValue is an untyped value in the base class; this cast relies on the constructor
            // having stored a DataEntryConnectionType.
            get => (DataEntryConnectionType)TypeValue;
            protected set => TypeValue = value;
        }

        /// <summary>
        /// For example, type DriverLicense with a null SubType gives "DriverLicense", because
        /// concatenation treats null as empty; ExportToXml also uses this as its default element
        /// name.
        /// </summary>
        public string HtmlStyleName => ConnectionType + SubType;

        public override ImagePaletteType ImagePaletteType => ImagePaletteType.DataEntryConnection;

        public override string NameID => NameIDManager.GetNameID(ConnectionType, SubType);

        public virtual bool SupportExternal => false;

        public override string TypeID => DataEntryConnectionTypeManager.GetTypeID(ConnectionType, SubType);

        /// <summary>
        /// In Overview mode with ResolveCredentialsInOverview on, processed credentials are
        /// returned if they carry a user name or a password, and the passed values are used
        /// otherwise. In any other case, only a Standard credential category yields the host user
        /// name, domain and password.
        /// </summary>
        public static CredentialInfo GetCredentialInfo(Connection connection, HtmlExportMode exportMode, string userName, string domain, string password, DataEntryConnectionType dataEntryConnectionType)
        {
            var credentialInfo = new CredentialInfo();

            if (exportMode == HtmlExportMode.Overview && ConnectionManager.DataSourceSettings.ResolveCredentialsInOverview)
            {
                credentialInfo = CredentialTypeManager.GetProcessedCredentials(connection, dataEntryConnectionType);

                if (!string.IsNullOrEmpty(credentialInfo.UserName) || !string.IsNullOrEmpty(credentialInfo.Password))
                {
                    return credentialInfo;
                }

                // Reached only when the processed credentials have neither a user name nor a
                // password, so the caller's three values are written onto that same object.
                credentialInfo.UserName = userName;
                credentialInfo.Domain = domain;
                credentialInfo.Password = password;

                return credentialInfo;
            }

            var credentialType = CredentialTypeManager.Find(connection.Credentials.CredentialType, connection.Credentials.ConnectionSubType);

            // For a category other than Standard, the empty CredentialInfo created at the start is
            // returned unchanged.
            if (credentialType.Category != CredentialCategory.Standard)
            {
                return credentialInfo;
            }

            credentialInfo.UserName = ConnectionTypeManager.GetHostUserName(connection);
            credentialInfo.Domain = ConnectionTypeManager.GetHostDomain(connection);
            credentialInfo.Password = ConnectionTypeManager.GetHostPassword(connection);

            return credentialInfo;
        }

        public static DataEntryConnectionType ToDataEntryConnectionType(object connectionTypeValue)
        {
            // Null maps to Account, so IsOfType(null, ...) matches only an Account descriptor; any
            // other value must unbox to the enum, or the cast throws.
            return connectionTypeValue == null ? DataEntryConnectionType.Account : (DataEntryConnectionType)connectionTypeValue;
        }

        /// <summary>
        /// By default the export has only a Host row, and only when the host is non-empty; null
        /// arguments or an empty host give an empty array, and isSubConnection is not read.
        /// </summary>
        public virtual OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters, bool isSubConnection = false)
        {
            if (parameters is null || connection is null)
            {
                return [];
            }

            var host = DataEntryConnectionTypeManager.GetHost(connection);

            if (!string.IsNullOrEmpty(host))
            {
                return new OverviewRow { ClassName = "Host", Label = UIResources.lblHost, Value = host }.ToSingleArray();
            }

            return [];
        }

        public virtual string ExportToXml(Connection connection)
        {
            return $@"<{HtmlStyleName}/>";
        }

        public override object GetConnectionType()
        {
            return ConnectionType;
        }

        /// <summary>
        /// Null means this type adds no CSV columns; an override should return values from
        /// GetCsvValues in the same order as these columns.
        /// </summary>
        public virtual string[] GetCsvColumns(Connection connection)
        {
            return null;
        }

        public virtual string[] GetCsvValues(Connection connection, int rowIndex)
        {
            return null;
        }

        public override bool IsOfType(object connectionType, string connectionSubType)
        {
            // Sub types are compared case-insensitively with null treated as empty, so a null sub
            // type and "" match each other.
            return ConnectionType == ToDataEntryConnectionType(connectionType) && StringUtils.NullToEmpty(SubType).Equals(StringUtils.NullToEmpty(connectionSubType), StringComparison.OrdinalIgnoreCase);
        }

        public virtual bool IsOfType(DataEntryConnectionType connectionType, string connectionSubType)
        {
            return ConnectionType == connectionType && StringUtils.NullToEmpty(SubType).Equals(StringUtils.NullToEmpty(connectionSubType), StringComparison.OrdinalIgnoreCase);
        }

        public override string ToCategoryText()
        {
            return LocalizationManager.GetEnumText(Category);
        }

        /// <summary>
        /// Each ConnectionTypeInfo is looked up, and those with no descriptor are dropped. One name
        /// is returned alone; several give the data-entry label followed by the names in brackets,
        /// joined by ", "; none gives just the label.
        /// </summary>
        public override string TypeName(Connection connection)
        {
            if (connection is null)
            {
                return string.Empty;
            }

            var list = new List<string>(connection.DataEntry.ConnectionTypeInfos.Length);

            list.AddRange(connection.DataEntry.ConnectionTypeInfos
                .Select(info => DataEntryConnectionTypeManager.Find(info.DataEntryConnectionType, info.SubConnectionType))
                .Where(dataEntryConnectionTypeDescriptor => dataEntryConnectionTypeDescriptor is { })
                .Select(dataEntryConnectionTypeDescriptor => dataEntryConnectionTypeDescriptor.Name));

            return list.Count switch
            {
                1 => list[0],
                > 1 => $"{BusinessResources.ConnectionType_DataEntry} [{StringUtils.Concat(list.ToArray(), ", ")}]",
                _ => BusinessResources.ConnectionType_DataEntry
            };
        }

        protected List<ConnectionCustomAction> ClipboardCustomActionList { get; } = [];

        /// <summary>
        /// Matches on ConnectionType only, ignoring SubType, and returns the first match or null.
        /// </summary>
        internal DataEntryConnectionTypeInfo GetDataEntryConnectionTypeInfo(Connection connection)
        {
            return connection.DataEntry.ConnectionTypes.FirstOrDefault(ct => ct.DataEntryConnectionType == ConnectionType);
        }

        /// <summary>
        /// Returns false and copies nothing when the sender is not a ConnectionCustomAction,
        /// because its Text and SvgName are needed for the copy record and the tooltip.
        /// </summary>
        protected static bool CopyToClipboardCustomData(object sender, Connection connection, string value, bool isSensitive, OpenSessionComment prompt = null)
        {
            if (sender is not ConnectionCustomAction connectionCustomAction)
            {
                return false;
            }

            // The refreshed connection replaces the parameter, so the copy record below is written
            // against it.
            connection = ActionManager.DoRefreshBeforeCopyFromEntry(null, connection);

            ClipboardManager.Copy(value, isSensitive);

            DataEntryConnectionTypeManager.TouchCopyCustomData(connection, connectionCustomAction.Text, prompt);

            TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, string.Format(MsgResources.CustomDataCopiedInTheClipboard, connectionCustomAction.Text), ImageResources.GetSvgLargeImage(connectionCustomAction.SvgName, ImagePaletteType.ConnectionType));

            return true;
        }

        /// <summary>
        /// Same steps as CopyToClipboardCustomData, but both values go to the clipboard in a single
        /// call with trimming on, each keeping its own sensitivity flag.
        /// </summary>
        protected static bool CopyToClipboardCustomMultiData(object sender, Connection connection, (string Value, bool IsSensitive) property1, (string Value, bool IsSensitive) property2, OpenSessionComment prompt = null)
        {
            if (sender is not ConnectionCustomAction connectionCustomAction)
            {
                return false;
            }

            connection = ActionManager.DoRefreshBeforeCopyFromEntry(null, connection);

            ClipboardManager.Copy([
                (property1.Value, property1.IsSensitive),
                (property2.Value, property2.IsSensitive)
            ], trim: true);

            DataEntryConnectionTypeManager.TouchCopyCustomData(connection, connectionCustomAction.Text, prompt);

            TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, string.Format(MsgResources.CustomDataCopiedInTheClipboard, connectionCustomAction.Text), ImageResources.GetSvgLargeImage(connectionCustomAction.SvgName, ImagePaletteType.ConnectionType));

            return true;
        }
    }
}
