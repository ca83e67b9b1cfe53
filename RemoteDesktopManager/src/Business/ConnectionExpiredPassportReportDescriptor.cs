/*
 * Builds an HTML report of connections whose passport has expired or is about to expire. GetData
 * picks matching connections from the current UI engine and returns them as a sorted list.
 * Generate takes that list, drops entries without passport data, maps each connection to a row
 * object and renders everything through one Handlebars template with registered CSS, font and icon
 * partial. A null list yields a result with no HTML.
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
    /// Report descriptor with a fixed GUID, listed under the security category.
    /// </summary>
    public class ConnectionExpiredPassportReportDescriptor : ReportDescriptor
    {
        /// <summary>
        /// Both flags start true and are not reassigned in this class, so GetData uses the combined
        /// expired-or-expiring filter and Generate labels expired rows.
        /// </summary>
        private bool showExpired = true;
        private bool showExpiring = true;


        public ConnectionExpiredPassportReportDescriptor()
        {
            // The same GUID is passed to GetCssText, so changing it changes the CSS input as well
            // as the report's identity.
            this.ReportID = new Guid("{4CDF3218-5170-4661-ACAE-7291835DCF45}");
            this.ReportType = ReportType.ConnectionExpiredPassport;
            this.Name = BusinessResources.ReportType_ConnectionExpiredPassport;
            this.SvgName = SvgNames.Passport;
            this.Category = ReportCategory.Security;
        }

        protected override ReportResult Generate(object data, ReportParameterInfo parameter)
        {
            if (data == null)
            {
                return new ReportResult(this, null, parameter);
            }

            // The cast expects GetData's List<Connection>. RemoveAll changes that list in place
            // and keeps only connections whose data entry has the passport type, so rows without
            // passport fields never reach the template.
            var connectionsPassport = (List<Connection>)data;
            connectionsPassport.RemoveAll(c => c.DataEntry.HasType(DataEntryConnectionType.Passport) == false);

            StringBuilder htmlTableBuilder = new StringBuilder();
            // A new Handlebars instance per call keeps registrations local to this report. The
            // CSS, font, image partial and HandlebarsEq all go onto it before Compile, so the
            // compiled template can use them.
            IHandlebars hb = Handlebars.Create();

            HtmlAssetManager.RegisterExternalCss(hb, "cssText", GetCssText(GetHtmlStyle(), this.ReportID, true));
            var fontText = HtmlAssetManager.GetOpenSansCssFont(true);
            HtmlAssetManager.RegisterExternalFont(hb, "fontText", fontText);
            hb.RegisterTemplate("image", GetSvgIcon());

            HandlebarsEq(hb);

            var template = ReportManager.GetResourceContent(ReportManager.ConnectionExpiredPassportReportTemplate);
            var compiledTemplate = hb.Compile(template);

            // Property names are the keys the template reads. links holds the open-connection URI
            // and the display text, which falls back to the URI when the expanded name is null.
            // group gets a leading backslash, so GroupMain Servers shows as \Servers. status shows
            // the expired message for expired passports and the remaining time otherwise.
            var data1 = connectionsPassport.Select(connection => new
            {
                image = GetImageFromConnection(connection),
                links = new string[] { NavigationInternalManager.GenerateOpenConnectionUri(connection), connection.GetNameExpanded() ?? NavigationInternalManager.GenerateOpenConnectionUri(connection) },
                group = $@"\{connection.GroupMain}",
                type = ConnectionTypeManager.GetTypeName(connection),
                expiration = connection.DataEntry.PassportExpiration.ToString(FormatManager.GetDateFormat(false)),
                status = showExpired && connection.IsExpiredPassport ? MsgResources.NotiticationExpiredPassport : FormatManager.GetRemaining(connection.DataEntry.PassportExpiration, false),
            }).ToArray();


            // The six headers line up with the six row fields, with an empty first header for the
            // icon column. noData carries the localized no-data text.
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

            // The whole object is rendered once, and the single output string becomes the report's
            // HTML.
            var passportTemplate = compiledTemplate(dataBoth);
            htmlTableBuilder.Append(passportTemplate);

            return new ReportResult(this, htmlTableBuilder.ToString(), parameter);
        }

        /// <summary>
        /// Filters ConnectionWithSubConnections with the status predicate that matches the flags.
        /// When neither flag is set it returns null, which Generate turns into an empty result.
        /// Expanded name breaks ties between equal full names, and ToList materializes the query so
        /// Generate can remove items from it.
        /// </summary>
        protected override object GetData(ReportParameterInfo parameter)
        {
            IEnumerable<Connection> connections;
            if (this.showExpired && this.showExpiring)
                connections = EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections.Where(ConnectionStatusManager.IsExpiredOrExpiringPassport);
            else
            {
                if (this.showExpired)
                    connections = EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections.Where(ConnectionStatusManager.IsExpiredPassport);
                else if (this.showExpiring)
                    connections = EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections.Where(ConnectionStatusManager.IsExpiringPassport);
                else
                    return null;
            }

            return connections.OrderBy(connection => connection.GetNameFull()).ThenBy(connection => connection.GetNameExpanded())
                .ToList();
        }
    }
}
