/*
 * Describes data-entry connection types: an abstract base maps a type value plus an optional
 * subtype to identifiers, display names, HTML overview rows, XML and CSV export, and shared
 * clipboard-copy helpers, while two concrete descriptors supply credential and driver-license
 * fields. Subclasses register clipboard actions in their constructors into a protected list that
 * the public array property hands out as a copy. Both copy helpers refresh the connection first,
 * then copy, record the copy and show a tray notification, in that order. The credential exports
 * leave out the password unless reveal is enabled and either the entry is not admin-only or
 * security allows reveal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Each subclass fixes one DataEntryConnectionType in its constructor; SubType, read by the
    /// matching and ID members, comes from the base class.
    /// </summary>
    public abstract class DataEntryConnectionTypeDescriptor : BaseConnectionTypeDescriptor, IConnectionTypeDescriptor<DataEntryConnectionType>
    {
        /// <summary>
        /// Filled by subclass constructors; ClipboardCustomActions returns a new array on each
        /// read, so callers cannot change this list through it.
        /// </summary>
        protected List<ConnectionCustomAction> ClipboardCustomActionList { get; } = new List<ConnectionCustomAction>();

        protected DataEntryConnectionTypeDescriptor(string name, DataEntryConnectionType connectionType, string svgName)
            : base(name, connectionType, svgName)
        { }

        public virtual DataEntryCategory Category => DataEntryCategory.None;

        public ConnectionUniversalCategory UniversalCategory { get; protected set; }

        public ConnectionCustomAction[] ClipboardCustomActions => ClipboardCustomActionList.ToArray();

        public DataEntryConnectionType ConnectionType
        {
            // Reads and writes the base TypeValue, so the type is held in one place that
            // GetConnectionType also reports.
            get { return (DataEntryConnectionType)TypeValue; }
            protected set { TypeValue = value; }
        }

        /// <summary>
        /// Joins the enum name with the subtype; with a null SubType, Credential gives just
        /// "Credential". The default ExportToXml uses it as an element name.
        /// </summary>
        public string HtmlStyleName => this.ConnectionType + this.SubType;

        public override ImagePaletteType ImagePaletteType => ImagePaletteType.DataEntryType;

        public override string NameID => NameIDManager.GetNameID(ConnectionType, SubType);

        public virtual bool SupportExternal => false;

        public override string TypeID => DataEntryConnectionTypeManager.GetTypeID(this.ConnectionType, SubType);

        public static CredentialInfo GetCredentialInfo(Connection connection, HtmlExportMode exportMode, string userName, string domain, string password, DataEntryConnectionType dataEntryConnectionType)
        {
            var credentialInfo = new CredentialInfo();
            // Only the overview export with credential resolution turned on takes this path; every
            // other mode reads the host credentials below.
            if (exportMode == HtmlExportMode.Overview && ConnectionManager.DataSourceSettings.ResolveCredentialsInOverview)
            {
                credentialInfo = CredentialTypeManager.GetProcessedCredentials(connection, dataEntryConnectionType);

                // The fallback runs only when both user name and password came back empty, and it
                // overwrites all three fields, so a resolved domain is replaced by the domain
                // argument.
                if (string.IsNullOrEmpty(credentialInfo.UserName) && string.IsNullOrEmpty(credentialInfo.Password))
                {
                    //If the credential is not inherited, taking the permanent Username and Password
                    credentialInfo.UserName = userName;
                    credentialInfo.Domain = domain;
                    credentialInfo.Password = password;
                }
            }
            else
            {
                var type = CredentialTypeManager.Find(connection.Credentials.CredentialType, connection.Credentials.ConnectionSubType, null);

                // Credentials of any other category return the empty CredentialInfo created above,
                // with no user name, domain or password.
                if (type.Category != CredentialCategory.None)
                {
                    //If the credential category is other than None, do nothing
                    return credentialInfo;
                }
                else
                {
                    credentialInfo.UserName = ConnectionTypeManager.GetHostUserName(connection);
                    credentialInfo.Domain = ConnectionTypeManager.GetHostDomain(connection);
                    credentialInfo.Password = ConnectionTypeManager.GetHostPassword(connection, CredentialResolveMode.Normal);
                }
            }

            return credentialInfo;
        }

        /// <summary>
        /// A null value maps to the enum default, so IsOfType called with a null type matches only
        /// a descriptor whose type is that default.
        /// </summary>
        public static DataEntryConnectionType ToDataEntryConnectionType(object connectionTypeValue)
        {
            if (connectionTypeValue == null)
                return default(DataEntryConnectionType);

            return (DataEntryConnectionType)connectionTypeValue;
        }

        /// <summary>
        /// Returns at most one Host row and never null: a null argument or an empty host gives an
        /// empty array. The base ignores isSubConnection.
        /// </summary>
        public virtual OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters, bool isSubConnection = false)
        {
            if (parameters == null || connection == null)
                return Array.Empty<OverviewRow>();

            var url = Managers.DataEntryConnectionTypeManager.GetHost(connection);

            if (!string.IsNullOrEmpty(url))
            {
                return new OverviewRow
                {
                    ClassName = "Host",
                    Label = UIResources.lblHost,
                    Value = url
                }.ToSingleArray();
            }

            return Array.Empty<OverviewRow>();
        }

        /// <summary>
        /// The default XML is a self-closing element named by HtmlStyleName, such as
        /// "&lt;Credential/&gt;" for an empty subtype.
        /// </summary>
        public virtual string ExportToXml(Connection connection)
        {
            return $"<{HtmlStyleName}/>";
        }

        public override object GetConnectionType()
        {
            return ConnectionType;
        }

        /// <summary>
        /// Null means the type adds no CSV columns; overrides return names in the same order as
        /// GetCsvValues returns values.
        /// </summary>
        public virtual string[] GetCsvColumns(Connection connection)
        {
            return null;
        }

        public virtual string[] GetCsvValues(Connection connection, int rowIndex)
        {
            return null;
        }

        /// <summary>
        /// A match needs the same type and the same subtype ignoring case, with null treated as
        /// empty: a null SubType matches "" but not "X".
        /// </summary>
        public override bool IsOfType(object connectionType, string connectionSubType)
        {
            return ConnectionType == ToDataEntryConnectionType(connectionType) && StringUtils.NullToEmpty(SubType).Equals(StringUtils.NullToEmpty(connectionSubType), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Same rule as the object overload, without converting the type argument.
        /// </summary>
        public virtual bool IsOfType(DataEntryConnectionType connectionType, string connectionSubType)
        {
            return ConnectionType == connectionType && StringUtils.NullToEmpty(SubType).Equals(StringUtils.NullToEmpty(connectionSubType), StringComparison.OrdinalIgnoreCase);
        }

        public override string ToCategoryText()
        {
            return LocalizationManager.GetEnumText(Category);
        }

        /// <summary>
        /// Describes the connection rather than this descriptor: each type info is resolved to a
        /// descriptor, unresolved ones are dropped, and the remaining names are used. One name is
        /// returned as is; several give the generic label followed by the names in brackets, joined
        /// by ", "; none gives the generic label.
        /// </summary>
        public override string TypeName(Connection connection)
        {
            if (connection == null)
                return string.Empty;

            var typeNames = new List<string>(connection.DataEntry.ConnectionTypeInfos.Length);

            typeNames.AddRange(connection.DataEntry.ConnectionTypeInfos.Select(info => DataEntryConnectionTypeManager.Find(info.DataEntryConnectionType, info.SubConnectionType)).Where(dataEntryConnectionTypeDescriptor => dataEntryConnectionTypeDescriptor != null).Select(dataEntryConnectionTypeDescriptor => dataEntryConnectionTypeDescriptor.Name));
            if (typeNames.Count == 1)
            {
                return typeNames[0];
            }
            if (typeNames.Count > 1)
            {
                return $"{BusinessResources.ConnectionType_DataEntry} [{StringUtils.Concat(typeNames.ToArray(), ", ")}]";
            }
            return BusinessResources.ConnectionType_DataEntry;
        }

        /// <summary>
        /// Matches on type only and ignores the subtype, returning the first match or null.
        /// </summary>
        internal DataEntryConnectionTypeInfo GetDataEntryConnectionTypeInfo(Connection connection)
        {
            return connection.DataEntry.ConnectionTypes.FirstOrDefault(ct => ct.DataEntryConnectionType == ConnectionType);
        }

        /// <summary>
        /// Copies nothing and returns false unless sender is a ConnectionCustomAction, whose text
        /// names the recorded copy and the notification and whose icon the tooltip shows. The
        /// refreshed connection is the one passed to TouchCopyCustomData.
        /// </summary>
        protected static bool CopyToClipboardCustomData(object sender, Connection connection, string value, bool isSensitive, OpenSessionComment prompt = null)
        {
            var action = sender as ConnectionCustomAction;
            if (action == null)
                return false;

            connection = ActionManager.DoRefreshBeforeCopyFromEntry(null, connection);

            ClipboardManager.Copy(value, isSensitive, false, ClipboardCopyMethod.ShowMe);
            DataEntryConnectionTypeManager.TouchCopyCustomData(connection, action.Text, prompt);

            TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, string.Format(MsgResources.CustomDataCopiedInTheClipboard, action.Text), ImageResources.GetSvgLargeImage(action.SvgName, ImagePaletteType.Green), false);

            return true;
        }

        /// <summary>
        /// Works like CopyToClipboardCustomData, but puts both values on the clipboard in one call,
        /// each with its own sensitivity flag.
        /// </summary>
        protected static bool CopyToClipboardCustomMultiData(object sender, Connection connection, (string value, bool isSensitive) property1, (string value, bool isSensitive) property2, OpenSessionComment prompt = null)
        {
            var action = sender as ConnectionCustomAction;
            if (action == null)
                return false;

            connection = ActionManager.DoRefreshBeforeCopyFromEntry(null, connection);

            ClipboardManager.Copy(new[] { (property1.value, property1.isSensitive), (property2.value, property2.isSensitive) }, true);
            DataEntryConnectionTypeManager.TouchCopyCustomData(connection, action.Text, prompt);

            TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, string.Format(MsgResources.CustomDataCopiedInTheClipboard, action.Text), ImageResources.GetSvgLargeImage(action.SvgName, ImagePaletteType.Green), false);

            return true;
        }
    }

    /// <summary>
    /// Exports user name, domain and password of an entry and offers copy, send and reveal buttons
    /// in the overview.
    /// </summary>
    public class DataEntryCredentialConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public DataEntryCredentialConnectionTypeDescriptor()
            : base(BusinessResources.DataEntryConnectionType_Credential, DataEntryConnectionType.Credential, SvgNames.Account)
        {
            // Marked deprecated by the constructor, while it still supplies its export and
            // matching members.
            IsDeprecated = true;
        }

        public override DataEntryCategory Category => DataEntryCategory.Web;

        public override bool SupportExternal => true;

        public override OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters, bool isSubConnection = false)
        {
            if (parameters == null)
                return Array.Empty<OverviewRow>();

            var engine = EngineCurrencyManager.EngineOrDefault(connection);
            var data = connection.DataEntry;

            // Copy is off for sub-connections and when security forbids copying the password; send
            // also needs Overview mode and send support, so with copy off both are off.
            var isCopyButtonEnabled = engine.Security.CanCopyPassword(connection) && !isSubConnection;
            var isSendButtonEnabled = (parameters.Mode == HtmlExportMode.Overview && DaldevelSendManager.IsSupported) && isCopyButtonEnabled;

            // Three rows in fixed order. For a sub-connection the user name and domain rows are
            // plain values with no buttons. The password shows inline only outside Overview mode,
            // when reveal is not disabled and security allows it.
            return new OverviewRow[]
            {
                !isSubConnection
                    ? new OverviewRowHref
                    {
                        ClassName = "Username",
                        Label = UIResources.lblUserName,
                        Value = data.UserName,
                        Href = ProtocolHandlerManager.GenerateUriExecuteAction(ProtocolHandlerExecuteAction.CopyUserName),
                        ButtonSvg = ImageResources.GetSvgRaw(SvgNames.Copy2, HtmlExportManager.ActionButtonColor)
                    }
                    : new OverviewRow { ClassName = "Username", Label = UIResources.lblUserName, Value = data.UserName },
                !isSubConnection
                    ? new OverviewRowHref("Domain", UIResources.lblDomain, data.Domain,
                        new ActionButton[] { OverviewRow.CreateUrlButton(SvgNames.Home, data.Domain), OverviewRow.CreateButton(SvgNames.Copy2, ProtocolHandlerExecuteAction.CopyDomain, null) })
                    : new OverviewRow { ClassName = "Domain", Label = UIResources.lblDomain, Value = data.Domain },
                new OverviewRowViewPassword(UIResources.lblPassword, data.Password, parameters.Password, (parameters.Mode != HtmlExportMode.Overview) && !engine.Context.RevealPasswordDisabled && engine.Security.AllowRevealPassword(connection, false),
                        new ActionButton[] {
                                    OverviewRow.CreateRevealItemButton(isCopyButtonEnabled, ProtocolHandlerExecuteAction.RevealPassword),
                                    OverviewRow.CreateSendButton(isSendButtonEnabled, connection, "", "", ""),
                                    OverviewRow.CreateCopyButton(isCopyButtonEnabled, ProtocolHandlerExecuteAction.CopyPassword),
                        })
               };
        }

        public override string ExportToXml(Connection connection)
        {
            var sb = new StringBuilder();

            sb.AppendLine("<Credential>");
            sb.AppendLine(ExportXmlManager.GetXmlNode("UserName", connection.DataEntry.UserName));
            sb.AppendLine(ExportXmlManager.GetXmlNode("Domain", connection.DataEntry.Domain));
            var engine = EngineCurrencyManager.EngineOrDefault(connection);

            // When reveal is disabled, or the entry is admin-only and security refuses reveal, the
            // Password node is left out entirely instead of written empty.
            if (!engine.Context.RevealPasswordDisabled
                && (!connection.DataEntry.WebPasswordForAdministrator || engine.Security.AllowRevealPassword(connection, false)))
            {
                sb.AppendLine(ExportXmlManager.GetXmlNode("Password", connection.DataEntry.Password));
            }

            sb.AppendLine("</Credential>");

            return sb.ToString();
        }

        /// <summary>
        /// Four columns, filled in the same order by GetCsvValues.
        /// </summary>
        public override string[] GetCsvColumns(Connection connection)
        {
            return new string[] { "Host", "CredentialUserName", "CredentialDomain", "CredentialPassword" };
        }

        public override string[] GetCsvValues(Connection connection, int rowIndex)
        {
            var dataEntry = connection.DataEntry;

            // Stays empty when the password is withheld, so the row keeps four values to match the
            // four columns.
            var password = string.Empty;
            var engine = EngineCurrencyManager.EngineOrDefault(connection);
            
            if (!engine.Context.RevealPasswordDisabled 
                && (!connection.DataEntry.WebPasswordForAdministrator || engine.Security.AllowRevealPassword(connection, false)))
            {
                password = dataEntry.Password;
            }

            // The Host column takes the entry Url.
            return new string[]
            {
                dataEntry.Url, dataEntry.UserName, dataEntry.Domain, password,
            };
        }
    }

    /// <summary>
    /// Exports a driver-license number and registers one clipboard action that copies it.
    /// </summary>
    public class DataEntryDriverLicenseConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public DataEntryDriverLicenseConnectionTypeDescriptor()
            : base(BusinessResources.DataEntryConnectionType_DriverLicense, DataEntryConnectionType.DriverLicense, SvgNames.DriverLicense)
        {
            // The action pairs the execute handler with an enable check that the UI can call
            // separately.
            ClipboardCustomActionList.Add(new ConnectionCustomAction(UIResources.lblDriverLicense, SvgNames.DriverLicense, OnClipboardDriverLicenseExecute, OnClipboardDriverLicenseIsEnabled));
        }

        public override DataEntryCategory Category => DataEntryCategory.Personal;

        public override string[] Keywords => new string[] { "CAR", "WALLET" };

        public override OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters, bool isSubConnection = false)
        {
            if (parameters == null)
                return Array.Empty<OverviewRow>();

            var engine = EngineCurrencyManager.EngineOrDefault(connection);

            // Reveal and copy need the sensitive-information role and are off for sub-connections;
            // send also needs Overview mode and the data-source send setting.
            var hasRole = engine.Role.CanViewSensitiveInformation(connection) && !isSubConnection;
            var isSendButtonEnabled = (parameters.Mode == HtmlExportMode.Overview && engine.DataSourceSettings.EnableDaldevelSend) && hasRole;

            // The license number is a masked row that shows inline only outside Overview mode with
            // the role; the issue date and state rows are shown plainly.
            return new[]
            {
                new OverviewRowPassword(UIResources.lblDriverLicense, connection.DataEntry.WalletDriverLicense, parameters.Password, parameters.Mode != HtmlExportMode.Overview && hasRole,
                        new ActionButton[] {
                                    OverviewRow.CreateRevealItemButton(hasRole, ProtocolHandlerExecuteAction.RevealDriverLicense, null),
                                    OverviewRow.CreateSendButton(isSendButtonEnabled, connection, "DataEntry.WalletDriverLicense", "", ""),
                                    OverviewRow.CreateCopyButton(hasRole, ProtocolHandlerExecuteAction.CopyDriverLicense)
                        }),
                    new OverviewRow()
                    {
                            ClassName = "WalletDriverDateOfIssue", Label = UIResources.lblDateOfIssue, Value = HtmlExportManager.GetRowValueDate(connection.DataEntry.WalletDriverDateOfIssue)
                    },
                    new OverviewRow()
                    {
                        ClassName = "WalletDriverStateOfIssue", Label = UIResources.lblStateOfIssue, Value = connection.DataEntry.WalletDriverStateOfIssue
                    }
            };
        }

        /// <summary>
        /// Only the license number goes into the Wallet element; the issue date and state are not
        /// exported.
        /// </summary>
        public override string ExportToXml(Connection connection)
        {
            var sb = new StringBuilder();

            sb.AppendLine("<Wallet>");
            sb.AppendLine(ExportXmlManager.GetXmlNode("DriverLicense", connection.DataEntry.WalletDriverLicense));
            sb.AppendLine("</Wallet>");

            return sb.ToString();
        }

        /// <summary>
        /// One column, matched by the single value from GetCsvValues.
        /// </summary>
        public override string[] GetCsvColumns(Connection connection)
        {
            return new string[] {"DataEntry.WalletDriverLicense"};
        }

        public override string[] GetCsvValues(Connection connection, int rowIndex)
        {
            return new string[] { connection.DataEntry.WalletDriverLicense };
        }

        /// <summary>
        /// The viewed-password message is built before status processing; if ProcessStatus returns
        /// false, nothing is copied and false is returned. The number is copied as sensitive.
        /// </summary>
        private static bool OnClipboardDriverLicenseExecute(object sender, Connection connection)
        {
            var prompt = ConnectionManager.GetMessagePasswordViewed(connection);

            if (!ConnectionStatusUIManager.ProcessStatus(connection, true))
                return false;

            return CopyToClipboardCustomData(sender, connection, connection.DataEntry.WalletDriverLicense, true, prompt);
        }

        /// <summary>
        /// An instance method because it reads ConnectionType and SubType: enabled only when the
        /// entry holds this type, the number is non-empty and the role allows viewing sensitive
        /// information.
        /// </summary>
        private bool OnClipboardDriverLicenseIsEnabled(object sender, Connection connection)
        {
            if (connection.DataEntry.Find(ConnectionType, SubType) == null)
                return false;

            return !string.IsNullOrEmpty(connection.DataEntry.WalletDriverLicense) && EngineCurrencyManager.EngineOrDefault(connection).Role.CanViewSensitiveInformation(connection);
        }
    }
}
