/*
 * Describes the bank-information data entry type: it registers a clipboard action for the account
 * number and turns a connection's bank fields into HTML overview rows, an XML fragment and a CSV
 * row. All three exports read the same eleven DataEntry bank fields in the same order, so a new
 * field has to be added to ExportToHtml, ExportToXml, GetCsvColumns and GetCsvValues together.
 * HTML export also asks the connection's engine for security and data source settings, which
 * decide whether the PIN can be revealed, copied or sent. The copy and dial links are left out
 * when the entry is rendered as a sub-connection.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    using System;
    using System.Text;

    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;

    /// <summary>
    /// Bank descriptor in the Identity category; it adds no state beyond what the constructor
    /// registers with the base class.
    /// </summary>
    public class DataEntryBankConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        /// <summary>
        /// The base receives the display name resource, the Bank type and the icon; the explicit
        /// casts pick the handler delegate types for the Clipboard-region methods.
        /// </summary>
        public DataEntryBankConnectionTypeDescriptor() : base(BusinessResources.DataEntryConnectionType_BankInfo, DataEntryConnectionType.Bank, SvgNames.Bank)
        {
            ClipboardCustomActionList.Add(new ConnectionCustomAction(UIResources.butBankAccountNumber, SvgNames.Bank, (ConnectionCustomAction.ExecuteActionHandler)OnClipboardBankAccountNumberExecute, (ConnectionCustomAction.IsEnabledActionHandler)OnClipboadBankAccountNumberIsEnabled));
        }

        public override DataEntryCategory Category => DataEntryCategory.Identity;

        /// <summary>
        /// Returns an empty array when parameters is null; isSubConnection turns off reveal, send
        /// and the clickable account number and phone links.
        /// </summary>
        public override OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters, bool isSubConnection = false)
        {
            if (parameters == null)
            {
                return Array.Empty<OverviewRow>();
            }

            var engine = EngineCurrencyManager.EngineOrDefault(connection);

            // Sensitive information
            var allowReveal = engine.Security.CanViewPassword(connection, false, true) && !isSubConnection;
            // Send needs Generate mode, the data source setting and allowReveal; a sub-connection
            // makes allowReveal false, so send is off there too.
            var allowDaldevelSend = parameters.Mode == HtmlExportMode.Generate && engine.DataSourceSettings.EnableDaldevelSend && allowReveal;

            // Account number and phone become link rows only for top-level connections, one with a
            // copy-action URI and one with a tel: URI. The PIN shows inline only outside Generate
            // mode, when the context allows revealing and security permits it, while its reveal,
            // send and copy buttons follow allowReveal and allowDaldevelSend.
            return new OverviewRow[]
            {
                new OverviewRow { ClassName = "BankName", Label = UIResources.lblBankName, Value = connection.DataEntry.BankName},
                new OverviewRow { ClassName = "BankBranch", Label = UIResources.lblBankBranch, Value = connection.DataEntry.BankBranch},
                new OverviewRow { ClassName = "BankAccountType", Label = UIResources.lblAccountType, Value = connection.DataEntry.BankAccountType},
                new OverviewRow { ClassName = "BankAccountOwner", Label = UIResources.lblAccountOwner, Value = connection.DataEntry.BankAccountOwner},
                !isSubConnection
                    ? new OverviewRowHref
                    {
                        ClassName = "BankAccountNumber",
                        Label = UIResources.lblAccountNumber,
                        Value = connection.DataEntry.BankAccountNumber,
                        Href = ProtocolHandlerManager.GenerateUriExecuteAction(ProtocolHandlerExecuteAction.CopyBankAccountNumber),
                        ButtonSvg = ImageResources.GetSvgRaw(SvgNames.Copy2, HtmlExportManager.ActionButtonColor)
                    }
                    : new OverviewRow
                    {
                        ClassName = "BankAccountNumber",
                        Label = UIResources.lblAccountNumber,
                        Value = connection.DataEntry.BankAccountNumber
                    },
                new OverviewRow { ClassName = "BankRoutingNumber", Label = UIResources.lblRoutingNumber, Value = connection.DataEntry.BankRoutingNumber },
                new OverviewRowPassword(
                    UIResources.lblPIN,
                    connection.DataEntry.BankPin,
                    parameters.Password,
                    parameters.Mode != HtmlExportMode.Generate && !engine.Context.RevealPasswordDisabled && engine.Security.AllowRevealPassword(connection),
                    new []
                    {
                        OverviewRow.CreateRevealItemButton(allowReveal, ProtocolHandlerExecuteAction.CopyPinShow),
                        OverviewRow.CreateSendButton(allowDaldevelSend, connection, "DataEntry.BankPin"),
                        OverviewRow.CreateCopyButton(allowReveal, ProtocolHandlerExecuteAction.CopyPin)
                    }),
                new OverviewRow { ClassName = "BankSWIFT", Label = UIResources.lblSWIFT, Value = connection.DataEntry.BankSWIFT},
                !isSubConnection
                    ? new OverviewRowHref
                    {
                        ClassName = "BankPhone",
                        Label = UIResources.lblPhone,
                        Value = connection.DataEntry.BankPhone,
                        Href = $"tel:{connection.DataEntry.BankPhone}",
                        ButtonSvg = ImageResources.GetSvgRaw(SvgNames.Telephone, HtmlExportManager.ActionButtonColor)
                    }
                    : new OverviewRow
                    {
                        ClassName = "BankPhone",
                        Label = UIResources.lblPhone,
                        Value = connection.DataEntry.BankPhone,
                    },
                new OverviewRow { ClassName = "BankAccountAddress", Label = UIResources.lblAddress, Value = connection.DataEntry.BankAccountAddress},
                new OverviewRow { ClassName = "BankContact", Label = UIResources.lblContact, Value = connection.DataEntry.BankContact}
            };
        }

        /// <summary>
        /// Builds a Bank element with one GetXmlNode child per field, each on its own line, in the
        /// same order as the CSV columns.
        /// </summary>
        public override string ExportToXml(Connection connection)
        {
            var xml = new StringBuilder();
            xml.AppendLine("<Bank>");
            xml.AppendLine(ExportXmlManager.GetXmlNode("BankName", connection.DataEntry.BankName));
            xml.AppendLine(ExportXmlManager.GetXmlNode("BankBranch", connection.DataEntry.BankBranch));
            xml.AppendLine(ExportXmlManager.GetXmlNode("BankAccountType", connection.DataEntry.BankAccountType));
            xml.AppendLine(ExportXmlManager.GetXmlNode("BankAccountOwner", connection.DataEntry.BankAccountOwner));
            xml.AppendLine(ExportXmlManager.GetXmlNode("BankAccountNumber", connection.DataEntry.BankAccountNumber));
            xml.AppendLine(ExportXmlManager.GetXmlNode("BankRoutingNumber", connection.DataEntry.BankRoutingNumber));
            xml.AppendLine(ExportXmlManager.GetXmlNode("BankPin", connection.DataEntry.BankPin));
            xml.AppendLine(ExportXmlManager.GetXmlNode("BankSWIFT", connection.DataEntry.BankSWIFT));
            xml.AppendLine(ExportXmlManager.GetXmlNode("BankPhone", connection.DataEntry.BankPhone));
            xml.AppendLine(ExportXmlManager.GetXmlNode("BankAccountAddress", connection.DataEntry.BankAccountAddress));
            xml.AppendLine(ExportXmlManager.GetXmlNode("BankContact", connection.DataEntry.BankContact));
            xml.AppendLine("</Bank>");
            return xml.ToString();
        }

        /// <summary>
        /// The names are positional and must line up with the array from GetCsvValues.
        /// </summary>
        public override string[] GetCsvColumns(Connection connection)
        {
            return new string[] { "DataEntry.BankName", "DataEntry.BankBranch", "DataEntry.BankAccountType", "DataEntry.BankAccountOwner", "DataEntry.BankAccountNumber", "DataEntry.BankRoutingNumber", "DataEntry.BankPin", "DataEntry.BankSWIFT", "DataEntry.BankPhone", "DataEntry.BankAccountAddress", "DataEntry.BankContact" };
        }

        /// <summary>
        /// rowIndex is not read; every call returns the same eleven values for the connection.
        /// </summary>
        public override string[] GetCsvValues(Connection connection, int rowIndex)
        {
            var dataEntry = connection.DataEntry;
            return new string[] { dataEntry.BankName, dataEntry.BankBranch, dataEntry.BankAccountType, dataEntry.BankAccountOwner, dataEntry.BankAccountNumber, dataEntry.BankRoutingNumber, dataEntry.BankPin, dataEntry.BankSWIFT, dataEntry.BankPhone, dataEntry.BankAccountAddress, dataEntry.BankContact };
        }

        #region Clipboard

        /// <summary>
        /// Hands the account number to CopyToClipboardCustomData and returns its result as the
        /// action's outcome.
        /// </summary>
        private static bool OnClipboardBankAccountNumberExecute(object sender, Connection connection)
        {
            return CopyToClipboardCustomData(sender, connection, connection.DataEntry.BankAccountNumber);
        }

        /// <summary>
        /// The action is enabled only when Find returns an entry for this descriptor's
        /// ConnectionType and SubType and the account number is non-empty; an empty string gives
        /// false.
        /// </summary>
        private bool OnClipboadBankAccountNumberIsEnabled(object sender, Connection connection)
        {
            if (connection.DataEntry.Find(ConnectionType, SubType) == null)
            {
                return false;
            }

            return !string.IsNullOrEmpty(connection.DataEntry.BankAccountNumber);
        }

        #endregion Clipboard

    }
}
