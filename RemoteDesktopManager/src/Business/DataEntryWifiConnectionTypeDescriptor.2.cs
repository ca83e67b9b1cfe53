/*
 * Exports a Wi-Fi entry's base station, network, storage and support fields to an HTML overview,
 * XML and one CSV row. Each export first gets the connection's engine and derives whether
 * passwords may be viewed. The three passwords are the only values gated by that check. In the
 * overview, further flags decide which reveal, send and copy buttons are enabled. Fields appear in
 * the same order in the overview rows, the XML nodes and the CSV columns and values.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntryWifiConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public DataEntryWifiConnectionTypeDescriptor() :
            base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.DataEntryConnectionType_Wifi,
                DataEntryConnectionType.Wifi,
                SvgNames.Wifi)
        {

        }

        /// <summary>
        /// Lists Wi-Fi entries under the network category.
        /// </summary>
        public override DataEntryCategory Category { get { return DataEntryCategory.Network; } }


        public override OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters, bool isSubConnection = false)
        {
            // No parameters means no mode or password to render with, so the overview is empty.
            if (parameters == null)
            {
                return Array.Empty<OverviewRow>();
            }

            // The engine supplies both the context and the security checks for this connection.
            ConnectionEngine engine = EngineCurrencyManager.EngineOrDefault(connection);
            var connData = connection.DataEntry;

            // Rows are appended in display order.
            List<OverviewRow> fields = new List<OverviewRow>();

            // Every reveal and copy button in the overview is enabled only when security permits
            // copying and the entry is not a sub connection.
            bool canCopyPassword = engine.Security.CanCopyPassword(connection) && !isSubConnection;
            // Plain viewing also needs a non-Terminal mode, so in Terminal mode passwords are
            // never passed as viewable.
            bool canViewPasswords = parameters.Mode != HtmlExportMode.Terminal && !engine.Context.RevealPasswordDisabled && engine.Security.AllowRevealPassword(connection);
            // Send needs terminal mode, support from DaldevelSendManager and the right to copy the
            // password.
            bool allowDevolutulionSend = parameters.Mode == HtmlExportMode.Terminal && DaldevelSendManager.IsSupported && canCopyPassword;

            fields.Add(new OverviewRow()
            {
                ClassName = "WifiBaseStationName",
                Label = Properties.UIResources.lblBaseStationName,
                Value = connData.WifiBaseStationName
            });
            fields.Add(new OverviewRow()
            {
                ClassName = "WifiBaseStationUsername",
                Label = Properties.UIResources.lblBaseStationUsername,
                Value = connData.WifiBaseStationUsername
            });
            // The base station and attached storage rows share one reveal button instance. It is
            // enabled only when the password may be copied.
            var revealButton = OverviewRow.CreateRevealItemButton(canCopyPassword, ProtocolHandlerExecuteAction.RevealItem);

            // The base station password row takes the shared reveal button and a send button
            // naming the field it sends.
            fields.Add(new OverviewRowPassword(Properties.UIResources.lblBaseStationPassword, 
                connData.WifiBaseStationPassword, 
                parameters.Password, 
                canViewPasswords, 
                new [] 
                { 
                    revealButton,
                    OverviewRow.CreateSendButton(allowDevolutulionSend, connection, "DataEntry.WifiBaseStationPassword", "", "")
                }));

            fields.Add(new OverviewRow()
            {
                ClassName = "WifiServerIpAddress",
                Label = Properties.UIResources.lblServerIpAddress,
                Value = connData.WifiServerIpAddress
            });
            fields.Add(new OverviewRow()
            {
                ClassName = "WifiAirPortId",
                Label = Properties.UIResources.lblAirPortId,
                Value = connData.WifiAirPortId
            });
            fields.Add(new OverviewRow()
            {
                ClassName = "WifiNetworkName",
                Label = Properties.UIResources.lblNetworkName,
                Value = connData.WifiNetworkName
            });

            // The security setting is exported as its localized enum text, here and in the XML and
            // CSV exports.
            fields.Add(new OverviewRow()
            {
                ClassName = "WifiWirelessSecurity",
                Label = Properties.UIResources.lblWirelessSecurity,
                Value = LocalizationManager.GetEnumText(connData.WifiWirelessSecurity)
            });

            // The wireless network password uses a view-password row whose reveal runs the
            // TextPassword action. It is the only row that also gets a copy button.
            fields.Add(new OverviewRowViewPassword(Properties.UIResources.lblWirelessNetworkPassword, 
                connData.WifiWirelessNetworkPassword, 
                parameters.Password, 
                canViewPasswords, 
                new [] 
                {
                    OverviewRow.CreateRevealItemButton(canCopyPassword, ProtocolHandlerExecuteAction.TextPassword),
                    OverviewRow.CreateSendButton(allowDevolutulionSend, connection, "DataEntry.WifiWirelessNetworkPassword", "", ""),
                    OverviewRow.CreateCopyButton(canCopyPassword, ProtocolHandlerExecuteAction.PasswordOrText)
                }));

            // The attached storage password reuses the base station's reveal button and gets its
            // own send button, but no copy button.
            fields.Add(new OverviewRowPassword(Properties.UIResources.lblAttachedStoragePassword, 
                connData.WifiAttachedStoragePassword, 
                parameters.Password, 
                canViewPasswords, 
                new [] 
                {
                    revealButton,
                    OverviewRow.CreateSendButton(allowDevolutulionSend, connection, "DataEntry.WifiAttachedStoragePassword", "", ""),
                }));
            // Outside sub connections the phone number becomes a tel: link with a telephone
            // button; for example, 5550100 gives the href tel:5550100. Sub connections show it as
            // plain text.
            if (!isSubConnection)
            {
                fields.Add(new OverviewRowHref()
                {
                    ClassName = "WifiSupportPhoneNumber",
                    Label = Properties.UIResources.lblSupportPhoneNumber,
                    Value = connData.WifiSupportPhoneNumber,
                    Href = "tel:" + connData.WifiSupportPhoneNumber,
                    ButtonSvg = ImageResources.GetSvgRaw(SvgNames.Telephone, HtmlExportManager.ActionButtonColor)
                });
            }
            else
            {
                fields.Add(new OverviewRow()
                {
                    ClassName = "WifiSupportPhoneNumber",
                    Label = Properties.UIResources.lblSupportPhoneNumber,
                    Value = connData.WifiSupportPhoneNumber
                });
            }

            return fields.ToArray();
        }

        /// <summary>
        /// The three password nodes are left out, and their CSV values are empty, when revealing
        /// is disabled or not allowed, as on the overview.
        /// </summary>
        public override string ExportToXml(Connection connection)
        {
            ConnectionEngine engine = EngineCurrencyManager.EngineOrDefault(connection);
            // Unlike the overview, this check does not depend on an export mode.
            bool canViewPasswords = !engine.Context.RevealPasswordDisabled && engine.Security.AllowRevealPassword(connection);
            StringBuilder xml = new StringBuilder();
            xml.AppendLine("<Wifi>");
            xml.AppendLine(ExportXmlManager.GetXmlNode("WifiBaseStationName", connection.DataEntry.WifiBaseStationName));
            xml.AppendLine(ExportXmlManager.GetXmlNode("WifiBaseStationUsername", connection.DataEntry.WifiBaseStationUsername));
            if (canViewPasswords) xml.AppendLine(ExportXmlManager.GetXmlNode("WifiBaseStationPassword", connection.DataEntry.WifiBaseStationPassword));
            xml.AppendLine(ExportXmlManager.GetXmlNode("WifiServerIpAddress", connection.DataEntry.WifiServerIpAddress));
            xml.AppendLine(ExportXmlManager.GetXmlNode("WifiAirPortId", connection.DataEntry.WifiAirPortId));
            xml.AppendLine(ExportXmlManager.GetXmlNode("WifiNetworkName", connection.DataEntry.WifiNetworkName));
            xml.AppendLine(ExportXmlManager.GetXmlNode("WifiWirelessSecurity", LocalizationManager.GetEnumText(connection.DataEntry.WifiWirelessSecurity)));
            if (canViewPasswords) xml.AppendLine(ExportXmlManager.GetXmlNode("WifiWirelessNetworkPassword", connection.DataEntry.WifiWirelessNetworkPassword));
            if (canViewPasswords) xml.AppendLine(ExportXmlManager.GetXmlNode("WifiAttachedStoragePassword", connection.DataEntry.WifiAttachedStoragePassword));
            xml.AppendLine(ExportXmlManager.GetXmlNode("WifiSupportPhoneNumber", connection.DataEntry.WifiSupportPhoneNumber));
            xml.AppendLine("</Wifi>");
            return xml.ToString();
        }

        /// <summary>
        /// The ten column names must stay in the same order as the ten values from GetCsvValues.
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
                "DataEntry.WifiSupportPhoneNumber"
            };
        }

        /// <summary>
        /// rowIndex is not used; a Wi-Fi entry always forms one CSV row.
        /// </summary>
        public override string[] GetCsvValues(Connection connection, int rowIndex)
        {
            ConnectionEngine engine = EngineCurrencyManager.EngineOrDefault(connection);
            bool canViewPasswords = !engine.Context.RevealPasswordDisabled && engine.Security.AllowRevealPassword(connection);
            // Hidden passwords keep their slots as empty strings, so the ten values still line up
            // with the ten columns.
            return new[] {
                connection.DataEntry.WifiBaseStationName,
                connection.DataEntry.WifiBaseStationUsername,
                canViewPasswords ? connection.DataEntry.WifiBaseStationPassword : string.Empty,
                connection.DataEntry.WifiServerIpAddress,
                connection.DataEntry.WifiAirPortId,
                connection.DataEntry.WifiNetworkName,
                LocalizationManager.GetEnumText(connection.DataEntry.WifiWirelessSecurity),
                canViewPasswords ? connection.DataEntry.WifiWirelessNetworkPassword : string.Empty,
                canViewPasswords ? connection.DataEntry.WifiAttachedStoragePassword : string.Empty,
                connection.DataEntry.WifiSupportPhoneNumber
            };
        }
    }
}
