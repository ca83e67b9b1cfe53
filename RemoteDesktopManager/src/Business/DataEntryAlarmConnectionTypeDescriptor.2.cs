/*
 * Turns a connection's list of alarm codes into its export forms: an HTML overview table with one
 * row per alarm, an XML block and CSV rows. The HTML and XML exports read the alarms through
 * GetDataEntryAlarmValues. The CSV row count and row values both read the Alarms array directly,
 * so they stay aligned by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntryAlarmConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public DataEntryAlarmConnectionTypeDescriptor() :
            base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.DataEntryConnectionType_Alarm,
                DataEntryConnectionType.Alarm,
                SvgNames.Alarm)
        {

        }

        public override DataEntryCategory Category { get { return DataEntryCategory.Misc; } }


        public override OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters, bool isSubConnection = false)
        {
            // Without export parameters there is no mode or password to render with, so no rows
            // are produced.
            if (parameters == null)
            {
                return Array.Empty<OverviewRow>();
            } 

            ConnectionEngine engine = EngineCurrencyManager.EngineOrDefault(connection);
            // Sensitive data is viewable only when revealing is not disabled for the data source,
            // security allows revealing for this connection, and the entry is not shown as a sub
            // connection.
            bool canViewSensitiveInformation = !engine.DataSource.Context.RevealPasswordDisabled && engine.Security.AllowRevealPassword(connection) && !isSubConnection;
            // Send is offered only in Terminal mode, when the data source settings enable it and
            // sensitive data is viewable.
            bool allowDaldevelSend = parameters.Mode == HtmlExportMode.Terminal && ConnectionManager.DataSourceSettings.EnableDaldevelSend && canViewSensitiveInformation;

            DataEntryAlarmValue[] alarms = connection.DataEntry.GetDataEntryAlarmValues();

            return new OverviewRow[] { new OverviewTable(){
                    // The fourth header is empty because that column holds each row's action
                    // buttons.
                    Headers = new [] { Properties.UIResources.lblName, Properties.UIResources.lblAlarmCode, Properties.UIResources.lblEmployeeCode, string.Empty },
                    Rows = alarms.Select(x => {

                        List<ActionButton> buttons = new List<ActionButton>();
                        // The alarm's position in the array identifies it to the reveal and send
                        // buttons; for two alarms the ids are "0" and "1".
                        string id = ArrayUtils.IndexOf(alarms, x).ToString();

                        // Outside Terminal mode the last cell gets an empty button array.
                        if (parameters.Mode == HtmlExportMode.Terminal)
                        {
                            // Reveal is enabled only when the user may also edit the connection.
                            buttons.Add(OverviewRow.CreateRevealItemButton(engine.Security.CanEdit(connection).Result && canViewSensitiveInformation, ProtocolHandlerExecuteAction.RevealItem, id));
                            buttons.Add(OverviewRow.CreateSendButton(allowDaldevelSend, connection, string.Empty, id, ""));
                        }

                        // Only a protected alarm code becomes a password entry, shown in plain
                        // text only outside Terminal mode when sensitive data is viewable; name
                        // and employee code are always plain entries.
                        return new []
                        {
                            new OverviewTable.Entry(x.Employee, false),
                            x.IsProtected ? new OverviewTable.Entry(x.AlarmCode, parameters.Password, parameters.Mode != HtmlExportMode.Terminal && canViewSensitiveInformation) : new OverviewTable.Entry(x.AlarmCode, false),
                            new OverviewTable.Entry(x.EmployeeCode, false),
                            new OverviewTable.Entry(buttons.ToArray())
                        };
                    }).ToArray(),
                    Value = alarms.Length > 0 ? "Table": string.Empty
                } };
        }

        public override string ExportToXml(Connection connection)
        {
            // The alarm XML is built only when type info is found for the connection; otherwise
            // the base class export is used.
            if (GetDataEntryConnectionTypeInfo(connection) != null)
            {
                DataEntryAlarmValue[] alarms = connection.DataEntry.GetDataEntryAlarmValues();

                StringBuilder xml = new StringBuilder();
                xml.AppendLine("<Alarm>");
                xml.AppendLine("<Codes>");
                // A null alarm list still yields empty Codes and Alarm elements.
                if(alarms != null) alarms.ToList().ForEach(dataEntryAlarmValue =>
                {
                    xml.AppendLine("<Code>");
                    xml.AppendLine(ExportXmlManager.GetXmlNode("AlarmEmployee", dataEntryAlarmValue.Employee));
                    xml.AppendLine(ExportXmlManager.GetXmlNode("AlarmCode", dataEntryAlarmValue.AlarmCode));
                    xml.AppendLine(ExportXmlManager.GetXmlNode("AlarmEmployeeCode", dataEntryAlarmValue.EmployeeCode));
                    xml.AppendLine("</Code>");
                });
                xml.AppendLine("</Codes>");
                xml.AppendLine("</Alarm>");
                return xml.ToString();
            }

            return base.ExportToXml(connection);
        }

        public override string[] GetCsvColumns(Connection connection)
        {
            return new[]
            {
                "Employee",
                "AlarmCode",
                "EmployeeCode",
            };
        }

        public override int GetCsvRowCount(Connection connection)
        {
            // A missing Alarms array counts as zero rows.
            if (connection.DataEntry.Alarms == null)
            {
                return 0;
            }

            return connection.DataEntry.Alarms.Length;
        }

        public override string[] GetCsvValues(Connection connection, int rowIndex)
        {
            var values = new List<string>();

            // A missing array or out-of-range index gives an empty value array; with three alarms,
            // rowIndex 3 returns no values. Value order matches GetCsvColumns.
            if (connection.DataEntry.Alarms != null && rowIndex < connection.DataEntry.Alarms.Length)
            {
                var alarm = connection.DataEntry.Alarms[rowIndex];

                values.AddRange(new[]{
                    alarm.Employee,
                    alarm.AlarmCode,
                    alarm.EmployeeCode,
                });
            }

            return values.ToArray();
        }

    }
}
