/*
 * Describes the application-send-key data entry type and renders its program path, user name and
 * password for HTML overview, XML and CSV export. Each export method gets the connection's engine
 * through EngineCurrencyManager.EngineOrDefault and checks its context and security before
 * exposing the password. XML and CSV include the password only when reveal is not disabled and
 * AllowRevealPassword grants it. HTML export always passes the password value to the password row,
 * along with the reveal and send decisions. GetCsvColumns and GetCsvValues return parallel
 * two-element arrays, user name first and password second.
 */
using System;
using System.Linq;
using System.Text;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntryApplicationSendKeyConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public DataEntryApplicationSendKeyConnectionTypeDescriptor() : base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.DataEntryConnectionType_ApplicationSendKey, DataEntryConnectionType.ApplicationSendKey, SvgNames.ApplicationSendKey)
        {
            this.IsRemoved = true;
        }

        public override DataEntryCategory Category
        {
            get
            {
                return DataEntryCategory.Credentials;
            }
        }

        public override ImagePaletteType ImagePaletteType
        {
            get
            {
                return ImagePaletteType.ApplicationSendKey;
            }
        }

        public override OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters, bool isSubConnection = false)
        {
            // Without parameters the mode and password options cannot be read, so a null argument
            // yields no rows instead of throwing.
            if (parameters == null)
            {
                return Array.Empty<OverviewRow>();
            }

            ConnectionEngine engine = EngineCurrencyManager.EngineOrDefault(connection);
            DataEntryConnection de = connection.DataEntry;
            // User name and password are resolved through GetCredentialInfo with the export mode,
            // passing an empty string in the slot between them, so the HTML shows what that helper
            // returns rather than the raw fields.
            global::RemoteDesktopManager.AddOn.CredentialInfo credentials = GetCredentialInfo(
                connection,
                parameters.Mode,
                connection.DataEntry.ApplicationSendKeyUsername,
                string.Empty,
                connection.DataEntry.ApplicationSendKeyPassword,
                DataEntryConnectionType.ApplicationSendKey);

            // A sub-connection never gets view rights: even when CanViewPassword is true,
            // isSubConnection true makes this false, which disables both the reveal button and the
            // send button.
            bool canViewPassword = engine.Security.CanViewPassword(connection, false, true) && !isSubConnection;
            // All three conditions must hold: Web mode, the data source setting, and
            // canViewPassword.
            bool allowDaldevelSend = parameters.Mode == HtmlExportMode.Web && ConnectionManager.DataSourceSettings.EnableDaldevelSend && canViewPassword;

            // The path comes straight from the entry; the user name and password come from the
            // resolved credentials. The password row's inline-reveal flag is false in Web mode
            // even when reveal is allowed.
            return new OverviewRow[]
            {
                new()
                {
                    ClassName = "Path",
                    Label = UIResources.lblProgramPath,
                    Value = de.ApplicationSendKeyPath
                },
                new()
                {
                    ClassName = "UserName",
                    Label = UIResources.lblUserName,
                    Value = credentials.UserName
                },
                new OverviewRowPassword(
                    UIResources.lblPassword,
                    credentials.Password,
                    parameters.Password,
                    parameters.Mode != HtmlExportMode.Web && !engine.Context.RevealPasswordDisabled && engine.Security.AllowRevealPassword(connection, false),
                    OverviewRow.CreateRevealItemButton(canViewPassword, ProtocolHandlerExecuteAction.RevealPassword),
                    OverviewRow.CreateSendButton(allowDaldevelSend, connection, "DataEntry.ApplicationSendKeyPassword")),
            }.ToArray();
        }

        public override string ExportToXml(Connection connection)
        {
            ConnectionEngine engine = EngineCurrencyManager.EngineOrDefault(connection);
            StringBuilder xml = new StringBuilder();
            xml.AppendLine("<ApplicationSendKey>");
            xml.AppendLine(ExportXmlManager.GetXmlNode("Path", connection.DataEntry.ApplicationSendKeyPath));
            xml.AppendLine(ExportXmlManager.GetXmlNode("Username", connection.DataEntry.ApplicationSendKeyUsername));

            // When reveal is disabled or not allowed, the Password element is left out entirely
            // rather than written empty.
            if (!engine.Context.RevealPasswordDisabled && engine.Security.AllowRevealPassword(connection, false))
            {
                xml.AppendLine(ExportXmlManager.GetXmlNode("Password", connection.DataEntry.ApplicationSendKeyPassword));
            }

            xml.AppendLine("</ApplicationSendKey>");

            return xml.ToString();
        }

        public override string[] GetCsvColumns(Connection connection)
        {
            // The order must match GetCsvValues, which returns the user name and then the
            // password.
            return
            [
                "DataEntry.ApplicationSendKeyUsername",
                "DataEntry.ApplicationSendKeyPassword"
            ];
        }

        public override string[] GetCsvValues(Connection connection, int rowIndex)
        {
            DataEntryConnection de = connection.DataEntry;
            ConnectionEngine engine = EngineCurrencyManager.EngineOrDefault(connection);
            // The empty default keeps the row at two values when the password is withheld, so it
            // stays aligned with the two column headers.
            string password = string.Empty;

            if (!engine.Context.RevealPasswordDisabled && engine.Security.AllowRevealPassword(connection, false))
            {
                password = de.ApplicationSendKeyPassword;
            }

            return
            [
                de.ApplicationSendKeyUsername,
                password
            ];
        }
    }
}
