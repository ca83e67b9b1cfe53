/*
 * Describes the credit-card data entry type. The constructor registers three clipboard actions and
 * the credit-card category. The other members turn a connection's DataEntry card fields into HTML
 * overview rows, an XML fragment, and CSV columns and values. Each clipboard action pairs a static
 * execute handler, which checks the connection status before copying, with an instance enable
 * check. That check needs a matching data entry, a non-empty value and permission to view
 * sensitive information. The HTML export shows reveal, copy and send buttons according to the
 * export mode and the engine's permissions.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System.Collections.Generic;
using System.Text;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntryCreditCardConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {

        /// <summary>
        /// Registers the clipboard menu actions in the order card number, CVC, expiration date;
        /// each pairs a static execute handler with an instance IsEnabled check defined below.
        /// </summary>
        public DataEntryCreditCardConnectionTypeDescriptor()
            : base(BusinessResources.DataEntryConnectionType_CreditCard, DataEntryConnectionType.CreditCard, SvgNames.CreditCard)
        {
            ClipboardCustomActionList.Add(new ConnectionCustomAction(UIResources.butCreditCardNumber, SvgNames.CreditCard, OnClipboardCreditCardExecute, OnClipboadCreditCardIsEnabled));
            ClipboardCustomActionList.Add(new ConnectionCustomAction(UIResources.lblValidationCVC, SvgNames.CreditCard, OnClipboardCreditCardCVCExecute, OnClipboadCreditCardCVCIsEnabled));
            ClipboardCustomActionList.Add(new ConnectionCustomAction(UIResources.lblExpirationDate, SvgNames.CreditCard, OnClipboardCreditCardExpirationExecute, OnClipboadCreditCardExpirationIsEnabled));
            this.UniversalCategory = ConnectionUniversalCategory.CreditCard;
        }

        /// <summary>
        /// Builds a new array on each read, holding card network names as keywords for this type.
        /// </summary>
        public override string[] Keywords
        {
            get
            {
                return ["Visa", "Mastercard", "American Express"];
            }
        }

        #region Html

        /// <summary>
        /// Returns one row per field in a fixed order: owner and type first, then the masked card
        /// rows, then the bank and the phone numbers. When isSubConnection is true, copy and send
        /// buttons are dropped and phone numbers become plain text.
        /// </summary>
        public override OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters, bool isSubConnection = false)
        {
            // With no parameters there is no password or mode to decide on, so an empty array is
            // returned.
            if (parameters == null)
                return [];

            var rows = new List<OverviewRow>();
            
            // A linked contact takes priority: its formatted name replaces the free-text owner
            // field.
            if (!string.IsNullOrEmpty(connection.DataEntry.CreditCardOwnerLinkID))
                rows.Add(new OverviewRow() { ClassName = "CreditCardOwner", Label = UIResources.lblCardOwner, Value = ContactTypeManager.FormatContactName(connection.DataEntry.CreditCardOwnerLinkID) });
            else
                rows.Add(new OverviewRow() { ClassName = "CreditCardOwner", Label = UIResources.lblCardOwner, Value = connection.DataEntry.CreditCardOwner });

            rows.Add(new OverviewRow() { ClassName = "CreditCardType", Label = UIResources.lblCardType, Value = connection.DataEntry.CreditCardType });

            var validFrom = string.Empty;
            // Valid-from is filled only when both month and year are set; month M and year Y give
            // "M-Y", otherwise the row value stays empty.
            if (!string.IsNullOrEmpty(connection.DataEntry.CreditCardValidFromYear) && !string.IsNullOrEmpty(connection.DataEntry.CreditCardValidFromMonth))
                validFrom = $"{connection.DataEntry.CreditCardValidFromMonth}-{connection.DataEntry.CreditCardValidFromYear}";

            var expirationDate = string.Empty;
            // Only the year is checked here, so a set year with an empty month gives a value
            // starting with the dash, and an empty year gives an empty value.
            if (!string.IsNullOrEmpty(connection.DataEntry.CreditCardExpirationYear))
                expirationDate = $"{connection.DataEntry.CreditCardExpirationMonth}-{connection.DataEntry.CreditCardExpirationYear}";

            // This connection's engine supplies the reveal, role and data source settings used by
            // the three flags below.
            var engine = Managers.EngineCurrencyManager.EngineOrDefault(connection);
            var password = parameters.Password;
            // Values may be revealed in any mode except NoCrypto, and only when the engine context
            // does not disable revealing and security allows it for this connection.
            var allowShowValue = parameters.Mode != HtmlExportMode.NoCrypto && !engine.Context.RevealPasswordDisabled && engine.Security.AllowRevealPassword(connection, false);
            // Copy buttons need Crypto mode, a role allowed to view sensitive information, and a
            // top-level connection; sub-connections never get them.
            var hasCopyPermission = parameters.Mode == HtmlExportMode.Crypto && engine.Role.CanViewSensitiveInformation(connection) && !isSubConnection;
            // Send also needs EnableDaldevelSend in the data source settings, and because it
            // builds on hasCopyPermission it likewise requires Crypto mode and a top-level
            // connection.
            var canSend = parameters.Mode == HtmlExportMode.Crypto && engine.DataSourceSettings.EnableDaldevelSend && hasCopyPermission;


            // One reveal button, built from hasCopyPermission, is shared by every masked row
            // below.
            var showItemButton = OverviewRow.CreateRevealItemButton(hasCopyPermission);
            // The card number is the only row with a send button; it, the expiration and the CVC
            // rows get copy buttons, while the remaining masked rows get only the reveal button.
            rows.Add(new OverviewRowPassword(UIResources.lblCardNumber, connection.DataEntry.CreditCardNumber, password, allowShowValue, showItemButton, OverviewRow.CreateSendButton(canSend, connection, nameof(DataEntryPart.CreditCardNumber)), OverviewRow.CreateCopyButton(hasCopyPermission, ProtocolHandlerExecuteAction.CreditCardNumber)));
            rows.Add(new OverviewRowPassword(UIResources.lblValidFrom, validFrom, password, allowShowValue, showItemButton));
            rows.Add(new OverviewRowPassword(UIResources.lblExpiration, expirationDate, password, allowShowValue, showItemButton, OverviewRow.CreateCopyButton(hasCopyPermission, ProtocolHandlerExecuteAction.CreditCardExpiration)));
            rows.Add(new OverviewRowPassword(UIResources.lblValidationCVC, connection.DataEntry.CreditCardSecurity, password, allowShowValue, showItemButton, OverviewRow.CreateCopyButton(hasCopyPermission, ProtocolHandlerExecuteAction.CreditCardCVC)));
            rows.Add(new OverviewRowPassword(UIResources.lblPIN, connection.DataEntry.CreditCardPin, password, allowShowValue, showItemButton));
            rows.Add(new OverviewRowPassword(UIResources.lblPassword, connection.DataEntry.CreditCardPassword, password, allowShowValue, showItemButton));
            rows.Add(new OverviewRowPassword(UIResources.lblVerifiedBy, connection.DataEntry.CreditCardVerifiedBy, password, allowShowValue, showItemButton));
            rows.Add(new OverviewRowPassword(UIResources.lblSecureCode, connection.DataEntry.CreditCardSecureCode, password, allowShowValue, showItemButton));
            rows.Add(new OverviewRow() { ClassName = "CreditCardIssuingBank", Label = UIResources.lblIssuingBank, Value = connection.DataEntry.CreditCardIssuingBank });            
            // For top-level connections each phone number becomes a tel: link with a telephone
            // icon; sub-connections get plain text rows.
            rows.Add(isSubConnection ? new OverviewRow() { ClassName = "CreditCardCustomerServicePhone", Label = UIResources.lblCustomerServicePhone, Value = connection.DataEntry.CreditCardCustomerServicePhone } : new OverviewRowHref() { ClassName = "CreditCardCustomerServicePhone", Label = UIResources.lblCustomerServicePhone, Value = connection.DataEntry.CreditCardCustomerServicePhone, Href = $"tel:{connection.DataEntry.CreditCardCustomerServicePhone}", ButtonSvg = ImageResources.GetSvgRaw(SvgNames.Telephone,HtmlExportManager.ActionButtonColor)});
            rows.Add(isSubConnection ? new OverviewRow() { ClassName = "CreditCardInternationalServicePhone", Label = UIResources.lblInternationalServicePhone, Value = connection.DataEntry.CreditCardInternationalServicePhone } : new OverviewRowHref() { ClassName = "CreditCardInternationalServicePhone", Label = UIResources.lblInternationalServicePhone, Value = connection.DataEntry.CreditCardInternationalServicePhone, Href = $"tel:{connection.DataEntry.CreditCardInternationalServicePhone}", ButtonSvg = ImageResources.GetSvgRaw(SvgNames.Telephone, HtmlExportManager.ActionButtonColor) });
            return rows.ToArray();
        }
        #endregion


        #region Xml

        /// <summary>
        /// Writes a CreditCard element with one child node per field, each on its own line, built
        /// by ExportXmlManager.GetXmlNode.
        /// </summary>
        public override string ExportToXml(Connection connection)
        {
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.AppendLine("<CreditCard>");
            stringBuilder.AppendLine(ExportXmlManager.GetXmlNode("CreditCardOwner", connection.DataEntry.CreditCardOwner));
            stringBuilder.AppendLine(ExportXmlManager.GetXmlNode("CreditCardType", connection.DataEntry.CreditCardType));
            stringBuilder.AppendLine(ExportXmlManager.GetXmlNode("CreditCardNumber", connection.DataEntry.CreditCardNumber));
            // Month and year are joined as month-year without checking for empty parts, so two
            // empty parts give "-".
            stringBuilder.AppendLine(ExportXmlManager.GetXmlNode("CreditCardValidFrom", connection.DataEntry.CreditCardValidFromMonth + "-" + connection.DataEntry.CreditCardValidFromYear));
            stringBuilder.AppendLine(ExportXmlManager.GetXmlNode("CreditCardExpiration", connection.DataEntry.CreditCardExpirationMonth + "-" + connection.DataEntry.CreditCardExpirationYear));
            stringBuilder.AppendLine(ExportXmlManager.GetXmlNode("CreditCardSecurity", connection.DataEntry.CreditCardSecurity));
            stringBuilder.AppendLine(ExportXmlManager.GetXmlNode("CreditCardPIN", connection.DataEntry.CreditCardPin));
            stringBuilder.AppendLine(ExportXmlManager.GetXmlNode("CreditCardPassword", connection.DataEntry.CreditCardPassword));
            stringBuilder.AppendLine(ExportXmlManager.GetXmlNode("CreditCardVerifiedBy", connection.DataEntry.CreditCardVerifiedBy));
            stringBuilder.AppendLine(ExportXmlManager.GetXmlNode("CreditCardIssuingBank", connection.DataEntry.CreditCardIssuingBank));
            stringBuilder.AppendLine(ExportXmlManager.GetXmlNode("CreditCardCustomerServicePhone", connection.DataEntry.CreditCardCustomerServicePhone));
            stringBuilder.AppendLine(ExportXmlManager.GetXmlNode("CreditCardInternationalServicePhone", connection.DataEntry.CreditCardInternationalServicePhone));
            stringBuilder.AppendLine("</CreditCard>");

            return stringBuilder.ToString();
        }

        #endregion

        #region CSV
        /// <summary>
        /// Column names must keep the same count, fourteen, and order as the values from
        /// GetCsvValues so each value lines up under its header.
        /// </summary>
        public override string[] GetCsvColumns(Connection connection)
        {
            List<string> list = new List<string>();
            list.Add("DataEntry.CreditCardOwner");
            list.Add("DataEntry.CreditCardType");
            list.Add("DataEntry.CreditCardNumber");
            list.Add("DataEntry.CreditCardValidFromMonth");
            list.Add("DataEntry.CreditCardValidFromYear");
            list.Add("DataEntry.CreditCardExpirationMonth");
            list.Add("DataEntry.CreditCardExpirationYear");
            list.Add("DataEntry.CreditCardSecurity");
            list.Add("DataEntry.CreditCardPIN");
            list.Add("DataEntry.CreditCardPassword");
            list.Add("DataEntry.CreditCardVerifiedBy");
            list.Add("DataEntry.CreditCardIssuingBank");
            list.Add("DataEntry.CreditCardCustomerServicePhone");
            list.Add("DataEntry.CreditCardInternationalServicePhone");
            return list.ToArray();
        }

        /// <summary>
        /// Returns the same fourteen fields as GetCsvColumns in the same order; month and year stay
        /// separate here, unlike the joined values in the XML export.
        /// </summary>
        public override string[] GetCsvValues(Connection connection, int rowIndex)
        {
            string[] collection = new string[]
            {
                connection.DataEntry.CreditCardOwner,
                connection.DataEntry.CreditCardType,
                connection.DataEntry.CreditCardNumber,
                connection.DataEntry.CreditCardValidFromMonth,
                connection.DataEntry.CreditCardValidFromYear,
                connection.DataEntry.CreditCardExpirationMonth,
                connection.DataEntry.CreditCardExpirationYear,
                connection.DataEntry.CreditCardSecurity,
                connection.DataEntry.CreditCardPin,
                connection.DataEntry.CreditCardPassword,
                connection.DataEntry.CreditCardVerifiedBy,
                connection.DataEntry.CreditCardIssuingBank,
                connection.DataEntry.CreditCardCustomerServicePhone,
                connection.DataEntry.CreditCardInternationalServicePhone
            };

            return new List<string>(collection).ToArray();
        }
        #endregion

#region Connection Panel

        #region Clipboard context menu

        /// <summary>
        /// Copies the CVC. The password-viewed message is fetched before the status check; if
        /// ProcessStatus returns false, nothing is copied and false is returned.
        /// </summary>
        private static bool OnClipboardCreditCardCVCExecute(object sender, Connection connection)
        {
            OpenSessionComment message_PasswordViewed = ConnectionManager.GetMessagePasswordViewed(connection);

            if ((!ConnectionStatusUIManager.ProcessStatus(connection, true)))
                return false;

            return CopyToClipboardCustomData(sender, connection, connection.DataEntry.CreditCardSecurity, true, message_PasswordViewed);
        }

        /// <summary>
        /// Same steps as the CVC handler, copying the card number.
        /// </summary>
        private static bool OnClipboardCreditCardExecute(object sender, Connection connection)
        {
            OpenSessionComment message_PasswordViewed = ConnectionManager.GetMessagePasswordViewed(connection);

            if ((!ConnectionStatusUIManager.ProcessStatus(connection, true)))
                return false;

            return CopyToClipboardCustomData(sender, connection, connection.DataEntry.CreditCardNumber, true, message_PasswordViewed);
        }

        /// <summary>
        /// Same status check, then copies month and year together as two parts through
        /// CopyToClipboardCustomMultiData.
        /// </summary>
        private static bool OnClipboardCreditCardExpirationExecute(object sender, Connection connection)
        {
            OpenSessionComment message_PasswordViewed = ConnectionManager.GetMessagePasswordViewed(connection);

            if ((!ConnectionStatusUIManager.ProcessStatus(connection, true)))
                return false;

            return CopyToClipboardCustomMultiData(sender, connection, (connection.DataEntry.CreditCardExpirationMonth, true), (connection.DataEntry.CreditCardExpirationYear, true), message_PasswordViewed);
        }

        #endregion
        #region Is Enabled
        /// <summary>
        /// The enable checks are instance methods because they use this descriptor's ConnectionType
        /// and SubType; a data entry with no part of that type disables the action.
        /// </summary>
        private bool OnClipboadCreditCardCVCIsEnabled(object sender, Connection connection)
        {
            if (connection.DataEntry.Find(ConnectionType, SubType) == null)
                return false;

            // The CVC must be non-empty and the current role must be allowed to view sensitive
            // information.
            return !string.IsNullOrEmpty(connection.DataEntry.CreditCardSecurity) && EngineCurrencyManager.EngineOrDefault(connection).Role.CanViewSensitiveInformation(connection);
        }

        private bool OnClipboadCreditCardExpirationIsEnabled(object sender, Connection connection)
        {
            if (connection.DataEntry.Find(ConnectionType, SubType) == null)
                return false;

            // Both month and year must be set here, stricter than the HTML expiration row, which
            // checks only the year.
            return !string.IsNullOrEmpty(connection.DataEntry.CreditCardExpirationMonth) && !string.IsNullOrEmpty(connection.DataEntry.CreditCardExpirationYear) && EngineCurrencyManager.EngineOrDefault(connection).Role.CanViewSensitiveInformation(connection);
        }

        private bool OnClipboadCreditCardIsEnabled(object sender, Connection connection)
        {
            if (connection.DataEntry.Find(ConnectionType, SubType) == null)
                return false;

            // Same rule applied to the card number.
            return !string.IsNullOrEmpty(connection.DataEntry.CreditCardNumber) && EngineCurrencyManager.EngineOrDefault(connection).Role.CanViewSensitiveInformation(connection);
        }

        #endregion


#endregion
    }
}
