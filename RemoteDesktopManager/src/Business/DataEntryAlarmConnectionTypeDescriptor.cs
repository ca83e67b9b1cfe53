/*
 * Describes the alarm data entry type and turns its list of alarm codes into three export forms:
 * an HTML overview table, an XML block and CSV rows. The HTML path reads the alarms through
 * GetDataEntryAlarmValues and, per export mode and permissions, decides which codes are masked and
 * which reveal and send buttons are enabled. The three CSV methods agree on three columns per
 * alarm and one row per entry of DataEntry.Alarms.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntryAlarmConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public DataEntryAlarmConnectionTypeDescriptor() : base(BusinessResources.DataEntryConnectionType_Alarm, DataEntryConnectionType.Alarm, SvgNames.Alarm)
        {
        }

        public override DataEntryCategory Category
        {
            get
            {
                return DataEntryCategory.Emergency;
            }
        }

        /// <summary>
        /// Returns a single table row; a null parameters object yields no rows at all.
        /// </summary>
        public override OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters, bool isSubConnection = false)
        {
            if (parameters == null)
            {
                return System.Array.Empty<OverviewRow>();
            }
            var engine = EngineCurrencyManager.EngineOrDefault(connection);

            // Sensitive data may be shown only when revealing is not disabled for the data source,
            // the security layer allows revealing this connection, and the entry is not rendered
            // as a sub-connection.
            var canViewSensitiveInformation = !engine.DataSource.Context.RevealPasswordDisabled && engine.Security.AllowRevealPassword(connection) && !isSubConnection;
            // Sending is offered only in Export mode with the data source setting on, and only
            // when sensitive data may be viewed, so it is never enabled where revealing is not.
            var allowDaldevelSend = (parameters.Mode == HtmlExportMode.Export) && ConnectionManager.DataSourceSettings.EnableDaldevelSend && canViewSensitiveInformation;
            DataEntryAlarmValue[] alarms = connection.DataEntry.GetDataEntryAlarmValues();
            // Value is "Table" when at least one alarm exists and an empty string otherwise.
            return new OverviewRow[] { new OverviewTable() {
                // The fourth header is empty because that column holds each row's action buttons.
                Headers = new string[]
                {
                    UIResources.lblName,
                    UIResources.lblAlarmCode,
                    UIResources.lblEmployeeCode,
                    string.Empty
                },
                Rows = alarms.Select(x =>
                  {
                      var buttons = new List<ActionButton>();
                      // The tag carries the alarm's index as text, for example "1" for the second
                      // alarm, so a button acts on that row's code.
                      var tag = (alarms.IndexOf(x)).ToString();

                      // Buttons are added only in Export mode; in other modes the last cell holds
                      // an empty button array.
                      if (parameters.Mode == HtmlExportMode.Export)
                      {
                          // Reveal is enabled only if the user can edit the connection and may
                          // view sensitive data; the edit check is waited on synchronously through
                          // Result.
                          buttons.Add(OverviewRow.CreateRevealItemButton(engine.Security.CanEdit(connection).Result && canViewSensitiveInformation, ProtocolHandlerExecuteAction.ExecuteAction15, tag));
                          buttons.Add(OverviewRow.CreateSendButton(allowDaldevelSend, connection, string.Empty, tag));
                      }

                      // Cells follow the header order. A protected alarm code becomes a password
                      // entry tied to parameters.Password and is shown in clear only outside
                      // Export mode when sensitive data may be viewed; an unprotected code is
                      // plain text.
                      return new OverviewTable.Entry[]
                      {
                          new OverviewTable.Entry(x.Employee),
                          x.IsProtected ? new OverviewTable.Entry(x.AlarmCode, parameters.Password, parameters.Mode != HtmlExportMode.Export && canViewSensitiveInformation) : new OverviewTable.Entry(x.AlarmCode),
                          new OverviewTable.Entry(x.EmployeeCode),
                          new OverviewTable.Entry(buttons.ToArray())
                      };
                  }
                ).ToArray(),
                Value = alarms.Length != 0 ? "Table" : string.Empty
            } };
        }

        public override string ExportToXml(Connection connection)
        {
            // With type info present, each alarm becomes one Code element holding three nodes
            // inside Alarm/Codes, so two alarms give two Code elements; without it the base class
            // output is returned.
            if (GetDataEntryConnectionTypeInfo(connection) != null)
            {
                DataEntryAlarmValue[] alarms = connection.DataEntry.GetDataEntryAlarmValues();
                var xml = new StringBuilder();
                xml.AppendLine("<Alarm>");
                xml.AppendLine("<Codes>");
                
                // A null alarm array skips the loop and leaves an empty Codes element.
                alarms?.ToList().ForEach(dataEntryAlarmValue =>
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
            return new string[]
            {
               "Employee",
               "AlarmCode",
               "EmployeeCode"
            };
        }

        public override int GetCsvRowCount(Connection connection)
        {
            // Counts DataEntry.Alarms directly; a null array counts as zero rows.
            if (connection.DataEntry.Alarms == null)
            {
                return 0;
            }

            return connection.DataEntry.Alarms.Length;
        }

        public override string[] GetCsvValues(Connection connection, int rowIndex)
        {
            var output = new List<string>();

            // A null array or a rowIndex at or past the end yields an empty array, for example
            // rowIndex 2 when there are two alarms.
            if (connection.DataEntry.Alarms != null && rowIndex < connection.DataEntry.Alarms.Length)
            {
                var alarm = connection.DataEntry.Alarms[rowIndex];

                output.AddRange(new[]
                {
                    alarm.Employee,
                    alarm.AlarmCode,
                    alarm.EmployeeCode
                });
            }

            return output.ToArray();
        }
    }
}
