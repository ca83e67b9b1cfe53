/*
 * Describes the custom (Other) data entry type, whose content is a variable list of name/value
 * pairs. HTML export puts every pair in one table row, shows protected values as password cells
 * and, in Generate mode, adds reveal and send buttons for each item. XML writes each pair as an
 * Item element. CSV gives one row per pair: GetCsvRowCount sets how many rowIndex values
 * GetCsvValues is called with.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Miscellaneous-category descriptor; its data lives in the entry's list of other values, not
    /// in fixed fields.
    /// </summary>
    public class DataEntryOtherConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public DataEntryOtherConnectionTypeDescriptor() : base(BusinessResources.DataEntryConnectionType_Custom, DataEntryConnectionType.Other, SvgNames.Other) { }

        public override DataEntryCategory Category => DataEntryCategory.Miscellaneous;

        /// <summary>
        /// Returns an empty array when parameters is null; otherwise it returns exactly one
        /// OverviewTable row.
        /// </summary>
        public override OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters, bool isSubConnection = false)
        {
            if (parameters == null)
            {
                return Array.Empty<OverviewRow>();
            }

            var engine = EngineCurrencyManager.EngineOrDefault(connection);

            // Role permission and not being a sub-connection gate every sensitive action; inline
            // reveal is also limited to modes other than Generate.
            var canViewSensitiveInformation = engine.Role.CanViewSensitiveInformation(connection) && !isSubConnection;
            var allowReveal = parameters.Mode != HtmlExportMode.Generate && canViewSensitiveInformation;
            // Send reads the global ConnectionManager data source settings and does not check the
            // export mode itself.
            var allowDaldevelSend = ConnectionManager.DataSourceSettings.EnableDaldevelSend && canViewSensitiveInformation;

            var otherValues = connection.DataEntry.GetDataEntryOtherValues();

            // The table's Value is "Table" when there is at least one item and empty when there
            // are none.
            return new OverviewRow[]
            {
                new OverviewTable
                {
                    // The third header is blank because that column holds the action buttons.
                    Headers = new string[]
                    {
                        UIResources.lblName,
                        UIResources.lblValue,
                        string.Empty
                    },
                    Rows = otherValues.Select(x =>
                    {
                        var buttons = new List<ActionButton>();

                        // The item's position in otherValues, as a string, tells the reveal and
                        // send buttons which entry they act on.
                        var id = otherValues.IndexOf(x).ToString();

                        // Buttons are created only in Generate mode; otherwise the third cell gets
                        // an empty button array.
                        if (parameters.Mode == HtmlExportMode.Generate)
                        {
                            // Revealing an item requires edit permission, not the role check used
                            // for inline reveal.
                            buttons.Add(OverviewRow.CreateRevealItemButton(engine.Security.CanEdit(connection).Result && !isSubConnection, ProtocolHandlerExecuteAction.CopyCustomPasswordShow, id));
                            buttons.Add(OverviewRow.CreateSendButton(allowDaldevelSend, connection, string.Empty,id));
                        }

                        // Protected values get a password cell built with the export password and
                        // allowReveal; the rest are plain text.
                        return new[]
                        {
                            new OverviewTable.Entry(x.Name, false),
                            x.IsProtected ? new OverviewTable.Entry(x.Value, parameters.Password, allowReveal) : new OverviewTable.Entry(x.Value, false),
                            new OverviewTable.Entry(buttons.ToArray())
                        };
                    }).ToArray(),
                    Value = otherValues.Length != 0 ? "Table" : string.Empty
                }
            };
        }

        /// <summary>
        /// Falls back to the base XML when GetDataEntryConnectionTypeInfo returns null; a null
        /// value list still gives an empty Items element.
        /// </summary>
        public override string ExportToXml(Connection connection)
        {
            var dataEntryConnectionTypeInfo = GetDataEntryConnectionTypeInfo(connection);

            if (dataEntryConnectionTypeInfo == null)
            {
                return base.ExportToXml(connection);
            }

            var values = connection.DataEntry.GetDataEntryOtherValues();
            var xml = new StringBuilder();
            xml.AppendLine("<Other>");
            xml.AppendLine("<Items>");

            values?.ToList().ForEach(dataEntryOtherValue =>
            {
                xml.AppendLine("<Item>");
                xml.AppendLine(ExportXmlManager.GetXmlNode("OtherName", dataEntryOtherValue.Name));
                xml.AppendLine(ExportXmlManager.GetXmlNode("OtherValue", dataEntryOtherValue.Value));
                xml.AppendLine("</Item>");
            });

            xml.AppendLine("</Items>");
            xml.AppendLine("</Other>");
            return xml.ToString();
        }

        public override string[] GetCsvColumns(Connection connection)
        {
            return new string[] { "DataEntry.OtherName", "DataEntry.OtherValue" };
        }

        /// <summary>
        /// No Others array means zero CSV rows.
        /// </summary>
        public override int GetCsvRowCount(Connection connection)
        {
            return connection.DataEntry.Others?.Length ?? 0;
        }

        /// <summary>
        /// Returns Name and Value for the row at rowIndex, or an empty array when Others is null or
        /// rowIndex is past its end.
        /// </summary>
        public override string[] GetCsvValues(Connection connection, int rowIndex)
        {
            var rows = new List<string>();
            if (connection.DataEntry.Others != null && rowIndex < connection.DataEntry.Others.Length)
            {
                var value = connection.DataEntry.Others[rowIndex];
                rows.AddRange(new[] { value.Name, value.Value });
            }

            return rows.ToArray();
        }
    }
}
