/*
 * Describes door-code data entries and turns their location and code pairs into an HTML overview
 * table, XML, and CSV rows. The constructor fixes the display name, entry type and icon, and the
 * entry is filed under the security category. The HTML export builds one table with a row per door
 * code, and decides whether codes can be revealed or sent from engine settings, the export mode
 * and whether this is a sub-connection. XML wraps each pair in a Code node, and CSV reports two
 * columns with one row per entry in DoorCodes, addressed by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntryDoorCodeConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public DataEntryDoorCodeConnectionTypeDescriptor() : base(BusinessResources.DataEntryConnectionType_DoorEntryCode, DataEntryConnectionType.DoorCode, SvgNames.Door)
        {
        }

        public override DataEntryCategory Category => DataEntryCategory.Security;

        public override OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters, bool isSubConnection = false)
        {
            // Without export parameters no rows are produced at all.
            if (parameters == null)
            {
                return Array.Empty<OverviewRow>();
            }

            var engine = EngineCurrencyManager.EngineOrDefault(connection);

            // Revealing is allowed only if the data source does not disable it, security permits
            // it for this connection, and the connection is not a sub-connection; both visibility
            // and sending depend on this.
            var allowReveal = !engine.DataSource.Context.RevealPasswordDisabled && engine.Security.AllowRevealPassword(connection) && !isSubConnection;
            // Codes can be shown in clear only outside Application mode; in Application mode each
            // row gets a reveal button instead.
            var userCanSeePassword = !(parameters.Mode == HtmlExportMode.Application) & allowReveal;
            // The send button is enabled only when the send feature is switched on and revealing
            // is allowed.
            var allowDaldevelSend = engine.DataSourceSettings.EnableDaldevelSend & allowReveal;

            var doorCodeValues = connection.DataEntry.GetDataEntryDoorCodeValues();

            // The table's Value is "Table" only when there is at least one code, otherwise it is
            // empty.
            var result = new OverviewRow[]
            {
                new OverviewTable
                {
                    Headers = new[]
                    {
                        UIResources.lblLocation,
                        UIResources.lblCode,
                        string.Empty
                    },
                    Rows = doorCodeValues.Select(x =>
                    {
                        var actionButtons = new List<ActionButton>();
                        // The row's position in the array identifies it to the reveal and send
                        // actions, so the first code gets "0".
                        var rowId = doorCodeValues.IndexOf(x).ToString();

                        // Outside Application mode the third column holds an empty button array.
                        if (parameters.Mode == HtmlExportMode.Application)
                        {
                            actionButtons.Add(OverviewRow.CreateRevealItemButton(engine.Security.CanEdit(connection).Result && !isSubConnection, ProtocolHandlerExecuteAction.DataEntryDoorCodeReveal, rowId));
                            actionButtons.Add(OverviewRow.CreateSendButton(allowDaldevelSend, connection, string.Empty, rowId, ""));
                        }
                        
                        // Protected codes become password entries masked according to
                        // parameters.Password and userCanSeePassword; unprotected codes are shown
                        // as plain text.
                        return new[]
                        {
                            new OverviewTable.Entry(x.DoorLocation),
                            x.IsProtected ? new OverviewTable.Entry(x.DoorCode, parameters.Password, userCanSeePassword) : new OverviewTable.Entry(x.DoorCode),
                            new OverviewTable.Entry(actionButtons.ToArray())
                        };
                    }).ToArray(),
                    Value = doorCodeValues.Length > 0 ? "Table" : string.Empty
                }
            };

            return result;
        }

        public override string ExportToXml(Connection connection)
        {
            // XML is written only when type info exists for the connection; otherwise the base
            // export is used.
            if (GetDataEntryConnectionTypeInfo(connection) != null)
            {
                DataEntryDoorCodeValue[] doorCodeValues = connection.DataEntry.GetDataEntryDoorCodeValues();

                StringBuilder xml = new StringBuilder();
                xml.AppendLine("<DoorCodes>");

                xml.AppendLine("<Codes>");
                // A null array still produces an empty Codes element.
                if (doorCodeValues != null)
                {
                    doorCodeValues.ToList().ForEach((DataEntryDoorCodeValue dataEntryDoorCodeValue) =>
                    {
                        xml.AppendLine("<Code>");
                        // The protection flag is not exported; the code is written as it is
                        // stored.
                        xml.AppendLine(ExportXmlManager.GetXmlNode("DoorLocation", dataEntryDoorCodeValue.DoorLocation));
                        xml.AppendLine(ExportXmlManager.GetXmlNode("DoorCode", dataEntryDoorCodeValue.DoorCode));
                        xml.AppendLine("</Code>");
                    });
                }

                xml.AppendLine("</Codes>");
                xml.AppendLine("</DoorCodes>");

                return xml.ToString();
            }

            return base.ExportToXml(connection);
        }

        public override string[] GetCsvColumns(Connection connection)
        {
            return new string[]{ "DoorLocation", "DoorCode" };
        }

        public override int GetCsvRowCount(Connection connection)
        {
            // With three codes this returns 3, and GetCsvValues is then called with indices 0 to
            // 2.
            if (connection.DataEntry.DoorCodes == null)
                return 0;

            return connection.DataEntry.DoorCodes.Length;
        }

        public override string[] GetCsvValues(Connection connection, int rowIndex)
        {
            var values = new List<string>();

            // A null array or an index past the end returns an empty array instead of throwing.
            if (connection.DataEntry.DoorCodes != null && rowIndex < connection.DataEntry.DoorCodes.Length)
            {
                var dataEntryDoorCode = connection.DataEntry.DoorCodes[rowIndex];
                values.AddRange(new[] { dataEntryDoorCode.DoorLocation, dataEntryDoorCode.DoorCode });
            }

            return values.ToArray();
        }
    }
}
