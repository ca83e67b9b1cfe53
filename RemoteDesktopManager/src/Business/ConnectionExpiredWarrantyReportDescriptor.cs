/*
 * Builds an HTML report of connections whose warranty has expired or is about to expire. GetData
 * selects matching connections from the current UI engine and returns them sorted. Generate maps
 * each connection to a row and renders the rows through a Handlebars template with registered CSS,
 * font and icon partial. Unlike the passport report, no rows are filtered out in Generate, and a
 * missing warranty date is handled field by field.
 */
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
    /// Report descriptor with a fixed GUID in the security category.
    /// </summary>
    public class ConnectionExpiredWarrantyReportDescriptor : ReportDescriptor
    {
        /// <summary>
        /// Both flags start true and are never reassigned here, so the combined filter applies and
        /// expired rows get the expired label.
        /// </summary>
        private bool showExpired = true;
        private bool showExpiring = true;


        public ConnectionExpiredWarrantyReportDescriptor()
        {
            this.ReportID = new Guid("{80875AE9-99E2-44D2-96DF-951029AB7013}");
            this.ReportType = ReportType.ConnectionWarrantyExpired;
            this.Name = BusinessResources.ReportType_ConnectionExpiredWarranty;
            this.SvgName = SvgNames.Warranty;
            this.Category = ReportCategory.Security;
        }

        protected override ReportResult Generate(object data, ReportParameterInfo parameter)
        {
            // Casting a null object gives a null list, so checking after the cast covers a null
            // return from GetData.
            var connectionsPassport = (List<Connection>)data;
            if (connectionsPassport == null)
            {
                return new ReportResult(this, null, parameter);
            }

            StringBuilder htmlTableBuilder = new StringBuilder();
            IHandlebars hb = Handlebars.Create();

            // Every registration goes onto this per-call instance before Compile, so the template
            // can reference cssText, fontText, the image partial and whatever HandlebarsEq adds.
            HtmlAssetManager.RegisterExternalCss(hb, "cssText", GetCssText(GetHtmlStyle(), this.ReportID, true));
            var fontText = HtmlAssetManager.GetOpenSansCssFont(true);
            HtmlAssetManager.RegisterExternalFont(hb, "fontText", fontText);
            hb.RegisterTemplate("image", GetSvgIcon());

            HandlebarsEq(hb);

            var template = ReportManager.GetResourceContent(ReportManager.ConnectionExpiredWarantyReportTemplate);
            var compiledTemplate = hb.Compile(template);

            // A connection without a warranty date gets an empty expiration. Its remaining time is
            // computed from DateTime.Today, and expired warranties show the expired message
            // instead. links falls back to the URI as display text when the expanded name is null.
            var data1 = connectionsPassport.Select(connection => new
            {
                image = GetImageFromConnection(connection),
                links = new string[] { NavigationInternalManager.GenerateOpenConnectionUri(connection), connection.GetNameExpanded() ?? NavigationInternalManager.GenerateOpenConnectionUri(connection) },
                group = $@"\{connection.GroupMain}",
                type = ConnectionTypeManager.GetTypeName(connection),
                expiration = connection.MetaInformation.Warranty != null ? connection.MetaInformation.Warranty.Value.ToString(FormatManager.GetDateFormat(false)) : string.Empty,
                status = showExpired && connection.IsExpiredWarranty ? MsgResources.NotiticationExpiredWarranty : FormatManager.GetRemaining(connection.MetaInformation.Warranty ?? DateTime.Today, false),
            }).ToArray();


            // The rows keep the key connectionPassport. Handlebars binds by property name, so
            // renaming it means changing the warranty template too.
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
                    UIResources.lblExpiration,
                    UIResources.lblStatus },
                connectionPassport = data1,
                noData = UIResources.lblNoDataToDisplay
            };

            // The template renders once, and its output becomes the whole HTML body of the result.
            var passportTemplate = compiledTemplate(dataBoth);
            htmlTableBuilder.Append(passportTemplate);

            return new ReportResult(this, htmlTableBuilder.ToString(), parameter);
        }

        /// <summary>
        /// Chooses the expired, expiring or combined warranty predicate from the flags, or returns
        /// null when both are off. It sorts by full name, then by expanded name, and returns a new
        /// list.
        /// </summary>
        protected override object GetData(ReportParameterInfo parameter)
        {
            IEnumerable<Connection> connections;
            if (this.showExpired && this.showExpiring)
                connections = EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections.Where(ConnectionStatusManager.IsExpiredOrExpiringWarranty);
            else
            {
                if (this.showExpired)
                    connections = EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections.Where(ConnectionStatusManager.IsExpiredWarranty);
                else if (this.showExpiring)
                    connections = EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections.Where(ConnectionStatusManager.IsExpiringWarranty);
                else
                    return null;
            }

            return connections.OrderBy(connection => connection.GetNameFull()).ThenBy(connection => connection.GetNameExpanded())
                .ToList();
        }
    }
}
