/*
 * Produces an HTML export of connections. GetData takes the current UI engine's connections and
 * sub-connections, drops group entries and sorts the rest into a list. Generate receives that list
 * as its data argument and hands it to HtmlExportManager with the report title and default export
 * parameters.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class HtmlExportConnectionsDescriptor : ReportDescriptor
    {
        public HtmlExportConnectionsDescriptor()
        {
            this.ReportID = Guid.Parse("{66079BB7-D174-4E0A-895B-CC9025F52975}");
            this.ReportType = ReportType.Export;
            this.Name = BusinessResources.ReportType_HtmlExportConnection;
            this.SvgName = SvgNames.Session;
            this.Category = ReportCategory.Export;
            // Embedded resource name of the stylesheet used for the export; it must match the
            // resource path exactly.
            this.CssName = "Daldevel.RemoteDesktopManager.Resources.CSS.ExportHtmlStyle.css";
        }

        /// <summary>
        /// The page the core's HTML export writes of the entries (ConnectionReportDescriptor's list).
        /// </summary>
        protected override ReportResult Generate(object data, ReportParameterInfo parameter)
        {
            // The cast requires data to be a List<Connection>, which GetData produces through
            // ToList; any other type throws InvalidCastException.
            return new ReportResult(this, HtmlExportManager.Export((List<Connection>)data, this.Title, new HtmlExportParameters()), parameter);
        }

        protected override object GetData(ReportParameterInfo parameter)
        {
            // Group entries are excluded, so only their member connections are exported, ordered
            // first by GroupMain and then by expanded name within each group.
            return EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections
                .Where(connection => ConnectionDefinitionManager.IsGroupType(connection, false) == false)
                .OrderBy(connection => connection.GroupMain).ThenBy(connection => connection.GetNameExpanded())
                .ToList();
        }
    }
}
