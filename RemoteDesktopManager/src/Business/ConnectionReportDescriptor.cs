/*
 * Builds an HTML listing of every non-group connection, showing icon, name link, folder, type and
 * description. GetData collects and sorts the connections from the current UI engine. Generate
 * turns each one into a row object and renders the rows through a Handlebars template with
 * registered CSS, font and icon partial. When data is null, Generate returns a result with no
 * HTML.
 */
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using HandlebarsDotNet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Report descriptor with a fixed GUID, filed under connections and credentials.
    /// </summary>
    public class ConnectionReportDescriptor : ReportDescriptor
    {
        public ConnectionReportDescriptor()
        {
            this.ReportID = new Guid("{42B53A77-0076-4112-87DD-D284AD5F3F0B}");
            this.ReportType = ReportType.Connection;
            this.Name = BusinessResources.ReportType_Connection;
            this.Category = ReportCategory.ConnectionAndCredential;
            this.SvgName = SvgNames.Root;
        }

        protected override ReportResult Generate(object data, ReportParameterInfo parameter)
        {
            if (data == null)
            {
                return new ReportResult(this, null, parameter);
            }

            // The cast relies on GetData returning a List<Connection>. Unlike the expiry reports,
            // this list is not changed here.
            var connections = (List<Connection>)data;

            StringBuilder htmlTableBuilder = new StringBuilder();
            // This instance exists only for this call. Every asset and helper is registered on it
            // before Compile so the template can resolve them.
            IHandlebars hb = Handlebars.Create();

            HtmlAssetManager.RegisterExternalCss(hb, "cssText", GetCssText(GetHtmlStyle(), this.ReportID, true));
            var fontText = HtmlAssetManager.GetOpenSansCssFont(true);
            HtmlAssetManager.RegisterExternalFont(hb, "fontText", fontText);
            hb.RegisterTemplate("image", GetSvgIcon());

            HandlebarsEq(hb);

            var template = ReportManager.GetResourceContent(ReportService.ConnectionReportTemplate);
            var compiledTemplate = hb.Compile(template);

            // Each row gives the link URI plus display text, using the URI when the expanded name
            // is null. The folder gets a backslash prefix, for example Servers becomes \Servers.
            var connectionData = connections.Select(connection => new
            {
                image = GetImageFromConnection(connection),
                links = new string[] { NavigationInternalManager.GenerateOpenConnectionUri(connection), connection.GetNameExpanded() ?? NavigationInternalManager.GenerateOpenConnectionUri(connection) },
                group = $@"\{connection.GroupMain}",
                type = ConnectionTypeManager.GetTypeName(connection),
                description = connection.Description,
            }).ToArray();


            // Five headers, starting with an empty one for the icon, match the five row fields.
            // The template reads the connections key.
            var dataBoth = new
            {
                title = this.Title,
                createBy = UIResources.gbReport,
                appsTag = ApplicationManager.Descriptor.ApplicationTag,
                headers = new string[] {
                    string.Empty,
                    UIResources.lblName,
                    UIResources.lblFolder,
                    UIResources.lblConnectionType,
                    UIResources.lblDescription },
                connections = connectionData,
                noData = UIResources.lblNoDataToDisplay
            };

            var connectionTemplate = compiledTemplate(dataBoth);
            htmlTableBuilder.Append(connectionTemplate);

            return new ReportResult(this, htmlTableBuilder.ToString(), parameter);
        }

        /// <summary>
        /// Group-type connections are excluded, so the report lists only real connections. They are
        /// ordered by main group, then by expanded name within each group.
        /// </summary>
        protected override object GetData(ReportParameterInfo parameter)
        {
            return EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections
                .Where(connection => ConnectionDefinitionManager.IsGroupType(connection, false) == false)
                .OrderBy(connection => connection.GroupMain).ThenBy(connection => connection.GetNameExpanded())
                .ToList();
        }
    }
}
