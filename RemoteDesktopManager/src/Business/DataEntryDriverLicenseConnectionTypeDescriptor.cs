/*
 * Descriptor for the driver-license data entry, filed under the Other category and found by the
 * keywords CAR and WALLET. It exports the license number, issue date and issuing state to HTML,
 * but only the number to XML and CSV. Its one clipboard action is enabled only when the entry
 * holds this type, the number is non-empty and the role can view sensitive information. Running
 * the action first processes the connection status, then hands the number to the base copy helper
 * marked as sensitive, with a password-viewed comment.
 */
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntryDriverLicenseConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public DataEntryDriverLicenseConnectionTypeDescriptor() : base(BusinessResources.DataEntryConnectionType_DriverLicense, DataEntryConnectionType.DriverLicense, SvgNames.DriverLicense)
        {
            // OnClipboardDriverLicenseIsEnabled is an instance method because it reads
            // ConnectionType and SubType, while the execute handler is static.
            ClipboardCustomActionList.Add(new ConnectionCustomAction(UIResources.lblDriverLicense, SvgNames.DriverLicense, OnClipboardDriverLicenseExecute, OnClipboardDriverLicenseIsEnabled));
        }

        public override DataEntryCategory Category => DataEntryCategory.Other;

        public override string[] Keywords => new[] { "CAR", "WALLET" };

        public override OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters, bool isSubConnection = false)
        {
            if (parameters is null)
            {
                return [];
            }

            var connectionEngine = EngineCurrencyManager.EngineOrDefault(connection);
            // Reveal and copy are turned off for sub-connections even when the role may view
            // sensitive data.
            var canViewSensitiveInformationAndNotSub = connectionEngine.Role.CanViewSensitiveInformation(connection) && !isSubConnection;
            // The send button needs Overview mode, Send enabled in the data source settings, and
            // the viewing rights computed above.
            var canSendAndNotSub = parameters.Mode == HtmlExportMode.Overview && connectionEngine.DataSourceSettings.EnableDaldevelSend && canViewSensitiveInformationAndNotSub;

            // The fourth argument of the password row is true only outside Overview mode and with
            // viewing rights; each of the three buttons gets its own enable flag.
            return new[]
            {
                new OverviewRowPassword(UIResources.lblDriverLicense, connection.DataEntry.WalletDriverLicense, parameters.Password, parameters.Mode != HtmlExportMode.Overview && canViewSensitiveInformationAndNotSub, [
                    OverviewRow.CreateRevealItemButton(canViewSensitiveInformationAndNotSub, ProtocolHandlerExecuteAction.WalletDriverLicense),
                    OverviewRow.CreateSendButton(canSendAndNotSub, connection, "DataEntry.WalletDriverLicense"),
                    OverviewRow.CreateCopyButton(canViewSensitiveInformationAndNotSub, ProtocolHandlerExecuteAction.WalletDriverLicense2)
                ]),
                new OverviewRow { ClassName = "WalletDriverDateOfIssue", Label = UIResources.lblDateOfIssue, Value = HtmlExportManager.GetRowValueDate(connection.DataEntry.WalletDriverDateOfIssue) },
                new OverviewRow { ClassName = "WalletDriverStateOfIssue", Label = UIResources.lblStateOfIssue, Value = connection.DataEntry.WalletDriverStateOfIssue }
            };
        }

        public override string ExportToXml(Connection connection)
        {
            var xml = new StringBuilder();

            xml.AppendLine("<Wallet>");
            xml.AppendLine(ExportXmlManager.GetXmlNode("DriverLicense", connection.DataEntry.WalletDriverLicense));
            xml.AppendLine("</Wallet>");

            return xml.ToString();
        }

        public override string[] GetCsvColumns(Connection connection)
        {
            // One column, paired with the single value from GetCsvValues; rowIndex is not used
            // there.
            return ["DataEntry.WalletDriverLicense"];
        }

        public override string[] GetCsvValues(Connection connection, int rowIndex)
        {
            return [connection.DataEntry.WalletDriverLicense];
        }

        private static bool OnClipboardDriverLicenseExecute(object sender, Connection connection)
        {
            // The comment is built before the status check and passed to the copy helper as the
            // prompt recorded with the copy.
            var comment = ConnectionManager.GetMessagePasswordViewed(connection);
            // If status processing returns false, nothing is copied and the action reports false.
            if (!ConnectionStatusUIManager.ProcessStatus(connection, true))
            {
                return false;
            }

            return CopyToClipboardCustomData(sender, connection, connection.DataEntry.WalletDriverLicense, true, comment);
        }

        private bool OnClipboardDriverLicenseIsEnabled(object sender, Connection connection)
        {
            // The action stays disabled unless the entry holds this exact type and sub type.
            if (connection.DataEntry.Find(ConnectionType, SubType) is null)
            {
                return false;
            }

            return !string.IsNullOrEmpty(connection.DataEntry.WalletDriverLicense) && EngineCurrencyManager.EngineOrDefault(connection).Role.CanViewSensitiveInformation(connection);
        }
    }
}
