/*
 * Describes credential entries (user name, domain and password) and exports them as HTML overview
 * rows, an XML fragment and CSV rows. Each export method resolves the connection's engine through
 * EngineCurrencyManager.EngineOrDefault. It then uses that engine's context and security checks to
 * decide whether the password and its copy, reveal and send actions are exposed. The XML and CSV
 * exports apply the same reveal rule, so a password withheld from one is withheld from the other.
 */
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Registered under the Credential connection type with the Account icon and category, and
    /// flagged deprecated by its constructor.
    /// </summary>
    public class DataEntryCredentialConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public DataEntryCredentialConnectionTypeDescriptor() : base(BusinessResources.DataEntryConnectionType_Credential, DataEntryConnectionType.Credential, SvgNames.Account)
        {
            // Still registered so existing entries resolve, but marked deprecated.
            IsDeprecated = true;
        }

        public override DataEntryCategory Category => DataEntryCategory.Account;

        public override bool SupportExternal => true;

        /// <summary>
        /// Builds three rows in fixed order: user name, domain and password. For a top-level entry,
        /// the user name and domain rows carry copy and domain-link buttons. For a sub-connection
        /// they are plain rows, and every password button gets a false flag.
        /// </summary>
        public override OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters, bool isSubConnection = false)
        {
            // A null parameters object yields an empty array before the engine or the data entry
            // is read.
            if (parameters is null)
            {
                return [];
            }

            var connectionEngine = EngineCurrencyManager.EngineOrDefault(connection);
            var dataEntry = connection.DataEntry;
            // Copy and send actions are offered only for the top-level entry, never for
            // sub-connections.
            var canCopyPasswordAndNotSub = connectionEngine.Security.CanCopyPassword(connection) && !isSubConnection;
            // Sending needs Overview mode, platform support and copy permission.
            var canSendPasswordAndNotSub = parameters.Mode == HtmlExportMode.Overview && DaldevelSendManager.IsSupported && canCopyPasswordAndNotSub;

            // The password row's reveal flag is true only outside Overview mode, when the context
            // does not disable revealing and security allows it. For example, in Overview mode it
            // is false even for a permitted user.
            return new[]
            {
                !isSubConnection ? new OverviewRowHref
                {
                    ClassName = "Username",
                    Label = UIResources.lblUserName,
                    Value = dataEntry.UserName,
                    Href = ProtocolHandlerManager.GenerateUriExecuteAction(ProtocolHandlerExecuteAction.CredentialsUserName),
                    ButtonSvg = ImageResources.GetSvgRaw(SvgNames.Copy2, HtmlExportManager.ActionButtonColor)
                } : new OverviewRow { ClassName = "Username", Label = UIResources.lblUserName, Value = dataEntry.UserName },

                !isSubConnection ? new OverviewRowHref("Domain", UIResources.lblDomain, dataEntry.Domain, [
                    OverviewRow.CreateUrlButton(SvgNames.Home, dataEntry.Domain),
                    OverviewRow.CreateButton(SvgNames.Copy2, ProtocolHandlerExecuteAction.CredentialsDomain)
                ]) : new OverviewRow { ClassName = "Domain", Label = UIResources.lblDomain, Value = dataEntry.Domain },

                new OverviewRowViewPassword(UIResources.lblPassword, dataEntry.Password, parameters.Password, parameters.Mode != HtmlExportMode.Overview && !connectionEngine.Context.RevealPasswordDisabled && connectionEngine.Security.AllowRevealPassword(connection), [
                    OverviewRow.CreateRevealItemButton(canCopyPasswordAndNotSub, ProtocolHandlerExecuteAction.CredentialsPassword),
                    OverviewRow.CreateSendButton(canSendPasswordAndNotSub, connection),
                    OverviewRow.CreateCopyButton(canCopyPasswordAndNotSub, ProtocolHandlerExecuteAction.CredentialsPassword2),
                ])
            };
        }

        /// <summary>
        /// Emits a Credential element that always holds UserName and Domain, then Password only
        /// when the reveal check below passes. Each node is built by ExportXmlManager.GetXmlNode
        /// and written on its own line.
        /// </summary>
        public override string ExportToXml(Connection connection)
        {
            var xml = new StringBuilder();

            xml.AppendLine("<Credential>");
            xml.AppendLine(ExportXmlManager.GetXmlNode("UserName", connection.DataEntry.UserName));
            xml.AppendLine(ExportXmlManager.GetXmlNode("Domain", connection.DataEntry.Domain));

            var connectionEngine = EngineCurrencyManager.EngineOrDefault(connection);

            // The Password node is left out when revealing is disabled, or when the password is
            // admin-only and the user may not reveal it.
            if (!connectionEngine.Context.RevealPasswordDisabled)
            {
                if (!connection.DataEntry.WebPasswordForAdministrator || connectionEngine.Security.AllowRevealPassword(connection))
                {
                    xml.AppendLine(ExportXmlManager.GetXmlNode("Password", connection.DataEntry.Password));
                }
            }

            xml.AppendLine("</Credential>");

            return xml.ToString();
        }

        public override string[] GetCsvColumns(Connection connection)
        {
            // Order must match GetCsvValues position by position.
            return
            [
                "Host",
                "CredentialUserName",
                "CredentialDomain",
                "CredentialPassword"
            ];
        }

        /// <summary>
        /// The Host column is filled from the entry's Url, not from a host field.
        /// </summary>
        public override string[] GetCsvValues(Connection connection, int rowIndex)
        {
            var dataEntry = connection.DataEntry;
            var password = string.Empty;
            var connectionEngine = EngineCurrencyManager.EngineOrDefault(connection);

            if (!connectionEngine.Context.RevealPasswordDisabled)
            {
                // Same reveal rule as the XML export. A hidden password becomes an empty string,
                // so the row still has four values.
                if (!connection.DataEntry.WebPasswordForAdministrator || connectionEngine.Security.AllowRevealPassword(connection))
                {
                    password = dataEntry.Password;
                }
            }

            // For example, with revealing disabled in the context, the row is Url, UserName,
            // Domain and an empty string.
            return
            [
                dataEntry.Url,
                dataEntry.UserName,
                dataEntry.Domain,
                password
            ];
        }
    }
}
