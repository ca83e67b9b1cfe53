/*
 * Describes the Wi-Fi data entry type and exports its base station, network, storage and support
 * fields to an HTML overview, an XML block and a single CSV row. ExportToHtml computes three
 * permission flags once, for copy, view and send, and uses them to enable the buttons on each
 * password row and to decide whether passwords appear in clear. XML and CSV emit the same ten
 * fields in the same order, with the wireless security enum turned into localized text in every
 * form.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntryWifiConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public DataEntryWifiConnectionTypeDescriptor() : base(BusinessResources.DataEntryConnectionType_Wifi, DataEntryConnectionType.Wifi, SvgNames.Wifi)
        {
        }

        public override DataEntryCategory Category
        {
            get
            {
                return DataEntryCategory.Internet;
            }
        }

        public override OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters, bool isSubConnection = false)
        {
            // A null parameters object yields no rows.
            if (parameters == null)
            {
                return System.Array.Empty<OverviewRow>();
            }

            var engine = EngineCurrencyManager.EngineOrDefault(connection);
            var entry = connection.DataEntry;
            var rows = new List<OverviewRow>();
            // Copying is allowed when the security layer permits it for this connection and the
            // entry is not a sub-connection; this one flag enables the reveal and copy buttons and
            // gates sending.
            var canCopy = engine.Security.CanCopyPassword(connection) && !isSubConnection;
            // Passwords are shown in clear only outside Export mode, when revealing is not
            // disabled and the security layer allows it; in Export mode they stay masked and rely
            // on the reveal buttons.
            var canViewSensitiveInformation = parameters.Mode != HtmlExportMode.Export && !engine.Context.RevealPasswordDisabled && engine.Security.AllowRevealPassword(connection);
            // Sending requires Export mode, support from DaldevelSendManager and the copy
            // permission, so it is never on when copying is off.
            var allowDaldevelSend = (parameters.Mode == HtmlExportMode.Export && DaldevelSendManager.IsSupported) && canCopy;

            rows.Add(new OverviewRow() { ClassName = "WifiBaseStationName", Label = UIResources.lblBaseStationName, Value = entry.WifiBaseStationName });
            rows.Add(new OverviewRow() { ClassName = "WifiBaseStationUsername", Label = UIResources.lblBaseStationUsername, Value = entry.WifiBaseStationUsername });
            // This one button is shared by the base-station and attached-storage password rows. It
            // is enabled only when the password may be copied.
            var revealAction = OverviewRow.CreateRevealItemButton(canCopy, ProtocolHandlerExecuteAction.ExecuteAction15);
            // Each send button names the DataEntry field it sends, using the same path strings as
            // the CSV columns.
            rows.Add(new OverviewRowPassword(UIResources.lblBaseStationPassword, entry.WifiBaseStationPassword, parameters.Password, canViewSensitiveInformation,
                new ActionButton[]
                {
                    revealAction,
                    OverviewRow.CreateSendButton(allowDaldevelSend, connection, "DataEntry.WifiBaseStationPassword")
                }));
            rows.Add(new OverviewRow() { ClassName = "WifiServerIpAddress", Label = UIResources.lblServerIpAddress, Value = entry.WifiServerIpAddress });
            rows.Add(new OverviewRow() { ClassName = "WifiAirPortId", Label = UIResources.lblAirPortId, Value = entry.WifiAirPortId });
            rows.Add(new OverviewRow() { ClassName = "WifiNetworkName", Label = UIResources.lblNetworkName, Value = entry.WifiNetworkName });
            rows.Add(new OverviewRow() { ClassName = "WifiWirelessSecurity", Label = UIResources.lblWirelessSecurity, Value = LocalizationManager.GetEnumText(entry.WifiWirelessSecurity) });

            // The wireless network password uses the view-password row type and, unlike the other
            // two password rows, gets its own reveal action plus a copy button.
            rows.Add(new OverviewRowViewPassword(UIResources.lblWirelessNetworkPassword, entry.WifiWirelessNetworkPassword, parameters.Password, canViewSensitiveInformation, new[] {
                    OverviewRow.CreateRevealItemButton(canCopy, ProtocolHandlerExecuteAction.ExecuteAction14),
                    OverviewRow.CreateSendButton(allowDaldevelSend, connection, "DataEntry.WifiWirelessNetworkPassword"),
                    OverviewRow.CreateCopyButton(canCopy, ProtocolHandlerExecuteAction.ExecuteAction3)
                }));

            rows.Add(new OverviewRowPassword(UIResources.lblAttachedStoragePassword, entry.WifiAttachedStoragePassword, parameters.Password, canViewSensitiveInformation,
                new ActionButton[]
                {
                    revealAction,
                    OverviewRow.CreateSendButton(allowDaldevelSend, connection, "DataEntry.WifiAttachedStoragePassword")
                }));

            // Top-level entries show the support number as a tel: link with a telephone button, so
            // 1234 links to tel:1234; sub-connections get the number as plain text.
            if (!isSubConnection)
            {
                rows.Add(new OverviewRowHref()
                {
                    ClassName = "WifiSupportPhoneNumber",
                    Label = UIResources.lblSupportPhoneNumber,
                    Value = entry.WifiSupportPhoneNumber,
                    Href = "tel:" + entry.WifiSupportPhoneNumber,
                    ButtonSvg = ImageResources.GetSvgRaw(SvgNames.Telephone, HtmlExportManager.ActionButtonColor)
                });
            }
            else
            {
                rows.Add(new OverviewRow()
                {
                    ClassName = "WifiSupportPhoneNumber",
                    Label = UIResources.lblSupportPhoneNumber,
                    Value = entry.WifiSupportPhoneNumber
                });
            }

            return rows.ToArray();
        }

        /// <summary>
        /// Writes ten nodes inside a Wifi element in a fixed order, with the password fields
        /// included like the others.
        /// </summary>
        public override string ExportToXml(Connection connection)
        {
            var xml = new StringBuilder();
            xml.AppendLine("<Wifi>");
            xml.AppendLine(ExportXmlManager.GetXmlNode("WifiBaseStationName", connection.DataEntry.WifiBaseStationName));
            xml.AppendLine(ExportXmlManager.GetXmlNode("WifiBaseStationUsername", connection.DataEntry.WifiBaseStationUsername));
            xml.AppendLine(ExportXmlManager.GetXmlNode("WifiBaseStationPassword", connection.DataEntry.WifiBaseStationPassword));
            xml.AppendLine(ExportXmlManager.GetXmlNode("WifiServerIpAddress", connection.DataEntry.WifiServerIpAddress));
            xml.AppendLine(ExportXmlManager.GetXmlNode("WifiAirPortId", connection.DataEntry.WifiAirPortId));
            xml.AppendLine(ExportXmlManager.GetXmlNode("WifiNetworkName", connection.DataEntry.WifiNetworkName));
            // The security enum is written as localized text, the same as in the HTML and CSV
            // output.
            xml.AppendLine(ExportXmlManager.GetXmlNode("WifiWirelessSecurity", LocalizationManager.GetEnumText(connection.DataEntry.WifiWirelessSecurity)));
            xml.AppendLine(ExportXmlManager.GetXmlNode("WifiWirelessNetworkPassword", connection.DataEntry.WifiWirelessNetworkPassword));
            xml.AppendLine(ExportXmlManager.GetXmlNode("WifiAttachedStoragePassword", connection.DataEntry.WifiAttachedStoragePassword));
            xml.AppendLine(ExportXmlManager.GetXmlNode("WifiSupportPhoneNumber", connection.DataEntry.WifiSupportPhoneNumber));
            xml.AppendLine("</Wifi>");

            return xml.ToString();
        }

        /// <summary>
        /// Column order must stay in step with GetCsvValues, because values are matched to columns
        /// by position.
        /// </summary>
        public override string[] GetCsvColumns(Connection connection)
        {
            return new string[]{
               "DataEntry.WifiBaseStationName",
               "DataEntry.WifiBaseStationUsername",
               "DataEntry.WifiBaseStationPassword",
               "DataEntry.WifiServerIpAddress",
               "DataEntry.WifiAirPortId",
               "DataEntry.WifiNetworkName",
               "DataEntry.WifiWirelessSecurity",
               "DataEntry.WifiWirelessNetworkPassword",
               "DataEntry.WifiAttachedStoragePassword",
               "DataEntry.WifiSupportPhoneNumber",
            };
        }

        /// <summary>
        /// Produces the single CSV row for the entry; rowIndex is not used. Each value sits at the
        /// position of its column in GetCsvColumns, for example the seventh value is the localized
        /// security text.
        /// </summary>
        public override string[] GetCsvValues(Connection connection, int rowIndex)
        {
            return new string[]
            {
                connection.DataEntry.WifiBaseStationName,
                connection.DataEntry.WifiBaseStationUsername,
                connection.DataEntry.WifiBaseStationPassword,
                connection.DataEntry.WifiServerIpAddress,
                connection.DataEntry.WifiAirPortId,
                connection.DataEntry.WifiNetworkName,
                LocalizationManager.GetEnumText(connection.DataEntry.WifiWirelessSecurity),
                connection.DataEntry.WifiWirelessNetworkPassword,
                connection.DataEntry.WifiAttachedStoragePassword,
                connection.DataEntry.WifiSupportPhoneNumber,
            };
        }
    }
}
