/*
 * Builds an HTML report listing connections that are expired or about to expire. GetData picks
 * connections from the current UI engine's list, which includes sub-connections, using the two
 * flags, and sorts them by name. Generate takes that list and sets up its own Handlebars
 * environment with CSS, font, an SVG icon partial and an equality helper. It then compiles the
 * report's template resource and renders one row per connection.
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
    public class ConnectionExpiredEntryReportDescriptor : ReportDescriptor
    {
        /// <summary>
        /// These flags choose the filter in GetData. Both start true; if both were false, GetData
        /// would return null and Generate would produce a result with null content.
        /// </summary>
        bool showExpired = true;
        bool showExpiring = true;

        public ConnectionExpiredEntryReportDescriptor()
        {
            // A fixed identifier for this report, which is also passed to GetCssText below.
            this.ReportID = new Guid("{B30F6C4A-0967-466B-BC4B-3F3253B3CCBD}");
            this.ReportType = ReportType.Connection;
            this.Name = BusinessResources.ReportType_ConnectionExpiredEntry;
            this.SvgName = SvgNames.Calendar;
            this.Category = ReportCategory.Security;
        }

        protected override ReportResult Generate(object data, ReportParameterInfo parameter)
        {
            // A direct cast, so data must be the List that GetData returns, or null. Any other
            // type throws InvalidCastException.
            var connections = (List<Connection>)data;
            if (connections == null)
            {
                return new ReportResult(this, null, parameter);
            }

            StringBuilder errorListResult = new StringBuilder();

            // A separate Handlebars environment, so the helpers and partials registered here stay
            // out of the global one.
            var addCssText = HandlebarsDotNet.Handlebars.Create();
            HtmlAssetManager.RegisterExternalCss(addCssText, "cssText", GetCssText(GetHtmlStyle(), ReportID, true));

            var externalFontText = HtmlAssetManager.GetOpenSansCssFont(true);
            HtmlAssetManager.RegisterExternalFont(addCssText, "fontText", externalFontText);

            addCssText.RegisterTemplate("image", GetSvgIcon());
            HandlebarsEq(addCssText);

            string htmlTemplate = ReportManager.GetResourceContent(ReportManager.ConnectionExpiredEntryReportTemplate);

            // The template is compiled on the same environment that received the CSS, font, icon
            // and helper registrations.
            HandlebarsTemplate<object, object> template = addCssText.Compile(htmlTemplate);

            // Each row's link pairs the open URI with the display text and falls back to the URI
            // when the expanded name is null. For expired connections, state shows the status
            // text; otherwise it shows the remaining time, counted from today when there is no
            // expiration date.
            var dataConnections = connections.Select(connection => new
            {
                image = GetImageFromConnection(connection),
                link = new[] { NavigationInternalManager.GenerateOpenConnectionUri(connection), connection.GetNameExpanded() ?? NavigationInternalManager.GenerateOpenConnectionUri(connection) },
                folder = $@"\{connection.GroupMain}",
                type = ConnectionTypeManager.GetTypeName(connection),
                expiration = connection.MetaInformation.Expiration.HasValue ? connection.MetaInformation.Expiration.Value.ToString(FormatManager.GetDateFormat(false)) : string.Empty,
                state = ConnectionStatusManager.IsExpired(connection) ?  ConnectionStatusManager.GetConnectionStatusText(connection.Status) : FormatManager.GetRemaining(connection.MetaInformation.Expiration ?? DateTime.Today, false)
            }).ToArray();

            // The six headers match the six row fields; the first is blank because that column
            // holds the icon.
            var model = new
            {
                title = Title,
                name = UIResources.gbReport,
                tag = ApplicationManager.Descriptor.ApplicationTag,
                headers = new[] { "", UIResources.lblName, UIResources.lblFolder, UIResources.lblConnectionType, UIResources.lblExpiration, UIResources.lblStatus },
                connections = dataConnections,
                nodata = UIResources.lblNoDataToDisplay
            };

            string result = template(model);
            errorListResult.Append(result);

            return new ReportResult(this, errorListResult.ToString(), parameter);
        }

        protected override object GetData(ReportParameterInfo parameter)
        {
            IEnumerable<Connection> connectionExpireOrExpiring;
            if (this.showExpired && this.showExpiring)
            {
                // When both flags are set, a single combined predicate is used rather than joining
                // the two separate filters.
                connectionExpireOrExpiring = EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections.Where(ConnectionStatusManager.IsExpiredOrExpiringConnection);
            }
            else if (this.showExpired)
            {
                connectionExpireOrExpiring = EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections.Where(ConnectionStatusManager.IsExpired);
            }
            else if (this.showExpiring)
            {
                connectionExpireOrExpiring = EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections.Where(ConnectionStatusManager.IsExpiring);
            }
            else
            {
                return null;
            }

            // Sorting uses the full name, then the expanded name to break ties. ToList makes a
            // List, which the cast in Generate requires.
            var orderedExpirationDateConnections = connectionExpireOrExpiring
                                                      .OrderBy(connection => connection.GetNameFull())
                                                      .ThenBy(connection => connection.GetNameExpanded())
                                                      .ToList();

            return orderedExpirationDateConnections;
        }
    }

}
