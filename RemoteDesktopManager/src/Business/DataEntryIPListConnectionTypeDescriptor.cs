/*
 * Describes the IP list data entry type, a list of named hosts with descriptions, and exports it
 * as an HTML table, as XML and as CSV rows. HTML and XML read the items through
 * GetDataEntryIPItemValues, while the CSV row count and values index the IPList array directly.
 * CSV export yields one row per list item, with the columns Name, Host and Description taken from
 * the static columnNames. XML export falls back to the base implementation when
 * GetDataEntryConnectionTypeInfo returns null for the connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntryIPListConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
       
        public DataEntryIPListConnectionTypeDescriptor() : base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.DataEntryConnectionType_IPList, DataEntryConnectionType.IPList, SvgNames.IPList)
        {
        }

        public override DataEntryCategory Category
        {
            get
            {
                return DataEntryCategory.Common;
            }
        }

        public override OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters, bool isSubConnection = false)
        {
            // Without parameters the export mode is unknown, so no rows are produced.
            if (parameters == null)
            {
                return Array.Empty<OverviewRow>();
            }

            ConnectionEngine engine = EngineCurrencyManager.EngineOrDefault(connection);
            bool canReveal = !engine.DataSource.Context.RevealPasswordDisabled && engine.Security.AllowRevealPassword(connection, false) && !isSubConnection;
            bool allowDaldevelSend = parameters.Mode == HtmlExportMode.Web && ConnectionManager.DataSourceSettings.EnableDaldevelSend && canReveal;

            var ipItems = connection.DataEntry.GetDataEntryIPItemValues();

            return new OverviewRow[]
            {
                new OverviewTable
                {
                    // The fourth header is blank because the fourth cell of each row holds action
                    // buttons rather than text.
                    Headers = new[]
                    {
                        UIResources.lblName,
                        UIResources.lblHost,
                        UIResources.lblDescription,
                        string.Empty
                    },
                    Rows = ipItems.Select(x =>
                    {
                        List<ActionButton> actions = new List<ActionButton>();
                        // The row index is found by searching ipItems for x on every row, so
                        // building n rows scans the array up to n times; the index is passed to
                        // the reveal action to target that item.
                        string indexParam = ArrayUtils.IndexOf(ipItems, x).ToString();

                        // Outside Web mode the actions list stays empty, but the fourth cell is
                        // still added, so every row keeps four entries to match the four headers.
                        if (parameters.Mode == HtmlExportMode.Web)
                        {
                            // The button is enabled only when the user can edit the connection and
                            // it is not a sub-connection. The code blocks on CanEdit's Result and
                            // uses the RevealSslKeyPassword action with the item index.
                            actions.Add(OverviewRow.CreateRevealItemButton(engine.Security.CanEdit(connection).Result && !isSubConnection, ProtocolHandlerExecuteAction.RevealSslKeyPassword, indexParam));
                        }

                        return new OverviewTable.Entry[]
                        {
                            new OverviewTable.Entry(x.Name),
                            new OverviewTable.Entry(x.Host),
                            new OverviewTable.Entry(x.Description),
                            new OverviewTable.Entry(actions.ToArray())
                        };
                    }).ToArray(),
                    Value = ipItems.Length != 0 ? "Table" : string.Empty
                }
            };
        }

        #region Csv columns and rows

        /// <summary>
        /// The order matches the values GetCsvValues adds for each row: Name, Host, Description.
        /// </summary>
        private static readonly string[] columnNames =
        {
            "Name",
            "Host",
            "Description"
        };
   


        public override string ExportToXml(Connection connection)
        {
            if (this.GetDataEntryConnectionTypeInfo(connection) != null)
            {
                DataEntryIPListItem[] ipListItems = connection.DataEntry.GetDataEntryIPItemValues();

                var xml = new StringBuilder();

                xml.AppendLine("<IPList>");

                xml.AppendLine("<Hosts>");

                // A null item array still produces an empty Hosts element inside IPList.
                if (ipListItems != null)
                {
                    ipListItems.ToList().ForEach(ipListValue =>
                    {
                        xml.AppendLine("<Host>");
                        xml.AppendLine(Daldevel.RemoteDesktopManager.Managers.ExportXmlManager.GetXmlNode("IPListName", ipListValue.Name));
                        xml.AppendLine(Daldevel.RemoteDesktopManager.Managers.ExportXmlManager.GetXmlNode("IPListHost", ipListValue.Host));
                        xml.AppendLine(Daldevel.RemoteDesktopManager.Managers.ExportXmlManager.GetXmlNode("IPListDescription", ipListValue.Description));
                        xml.AppendLine("</Host>");
                    });
                }

                xml.AppendLine("</Hosts>");

                xml.AppendLine("</IPList>");


                return xml.ToString();
            }

            // Reached only when no type info is found for this connection, in which case the base
            // class's XML is used instead.
            return base.ExportToXml(connection);
        }

        #endregion

        public override string[] GetCsvColumns(Connection connection)
        {
            // Copying into a new list gives each caller a fresh array, so changes to the result
            // cannot alter the shared static columnNames.
            List<string> columns = new List<string>(columnNames.Length);
            columns.AddRange(columnNames);
            return columns.ToArray();
        }

        public override int GetCsvRowCount(Connection connection)
        {
            // A null list counts as zero rows, so callers request no values.
            if (connection.DataEntry.IPList == null)
            {
                return 0;
            }

            return connection.DataEntry.IPList.Length;
        }

        public override string[] GetCsvValues(Connection connection, int rowIndex)
        {
            List<string> values = new List<string>();

            // A null list or an index at or past the end yields an empty array instead of
            // throwing; for example, rowIndex 3 on a three-item list returns no values.
            if (connection.DataEntry.IPList != null && rowIndex < connection.DataEntry.IPList.Length)
            {
                var ipItem = connection.DataEntry.IPList[rowIndex];
                values.AddRange(new[]
                {
                    ipItem.Name,
                    ipItem.Host,
                    ipItem.Description
                });
            }

            return values.ToArray();
        }
    }
}
