/*
 * Builds an HTML report of connections whose software renewal has expired or is about to expire.
 * GetData filters the connection cache with the ConnectionStatusManager predicate chosen by the
 * two show flags, then sorts by main group and expanded name. Generate turns that list into a page
 * with a header, a title followed by the application tag, a four-column table and a footer. The
 * constructor sets the display name, the icons and the Expired category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ConnectionExpiredSoftwareRenewalReportDescriptor : ReportDescriptor
    {
        /// <summary>
        /// Both flags start as true. Together they choose the filter in GetData and decide which
        /// kinds of row Generate writes.
        /// </summary>
        private bool showExpired = true;
        private bool showExpiring = true;

        public ConnectionExpiredSoftwareRenewalReportDescriptor()
        {
            this.Name = BusinessResources.ReportType_ConnectionExpiredSoftware;

            this.ImageSmall = ImageResources.ReportExpiredSoftwareSmall;
            this.ImageLarge = ImageResources.ReportExpiredSoftwareLarge;
            this.Category = ReportCategory.Expired;
        }

        /// <summary>
        /// A fixed identifier, which is also passed into the HTML header.
        /// </summary>
        public override Guid ReportID => new Guid("713ca334-045a-47d8-b67b-9da69bd93020");
        protected override ReportResult Generate(object data, ReportParameterInfo parameter)
        {
            // Null data, which GetData returns when both flags are off, gives a result with no
            // content.
            if (data == null)
                return new ReportResult(this, null, parameter);

            // The cast requires data to be a List<Connection>, which is the type GetData produces.
            List<Connection> connections = (List<Connection>)data;

            StringBuilder sb = new StringBuilder();

            HtmlHeader(sb, this.Title, this.CssName, this.ReportID);

            HtmlH1(sb, this.Title, " - " + Kernel.ApplicationService.Descriptor.ApplicationTag, null);

            HtmlTableStart(sb, null, null);

            string[] headers = new string[]
                                    {
                                        UIResources.lblFolder,
                                        UIResources.lblName,
                                        UIResources.lblExpiration,
                                        UIResources.lblStatus,
                                    };

            HtmlTableHeader(sb, headers, null);

            foreach (Connection c in connections)
            {
                if (showExpired)
                {
                    // An expired entry gets plain text in the name column and a fixed
                    // expired-renewal message as its status.
                    if (c.DataEntry.IsExpiredSoftwareRenewal)
                    {
                        HtmlTableRowStart(sb, null);
                        HtmlTableColumn(sb, c.GroupMain, null, null);
                        HtmlTableColumn(sb, c.NameExpanded, null, null);
                        HtmlTableColumn(sb, FormatManager.FormatDate(c.DataEntry.SoftwareExpiration, false), null, null);
                        HtmlTableColumn(sb, MsgResources.NotiticationExpiredRenewal, null, null);
                        HtmlTableRowEnd(sb);
                    }
                }

                if (showExpiring)
                {
                    if (c.DataEntry.IsExpiringSoftwareRenewal)
                    {
                        HtmlTableRowStart(sb, null);
                        HtmlTableColumn(sb, c.GroupMain, null, null);
                        // Unlike the expired row, this row writes the name through the URL column
                        // helper, which also receives the connection.
                        HtmlTableColumnURL(sb, c.NameExpanded, c, null, null);
                        HtmlTableColumn(sb, FormatManager.FormatDate(c.DataEntry.SoftwareExpiration, false), null, null);

                        // The status shows the time left until expiration; when SoftwareExpiration
                        // is null, today's date is used instead.
                        string notify = FormatManager.GetRemaining(c.DataEntry.SoftwareExpiration ?? DateTime.Today, false);

                        HtmlTableColumn(sb, notify, null, null);

                        HtmlTableRowEnd(sb);
                    }
                }
            }

            HtmlTableEnd(sb);

            HtmlFooter(sb);

            return new ReportResult(this, sb.ToString(), parameter);
        }

        protected override object GetData(ReportParameterInfo parameter)
        {
            IEnumerable<Connection> conns;
            if (showExpired && showExpiring)
            {
                conns =
                    Kernel.ConnectionService.ConnectionsCache.Where(ConnectionStatusManager.IsExpiredOrExpiringSoftwareRenewal);
            }
            else if (showExpired)
            {
                conns =
                    Kernel.ConnectionService.ConnectionsCache.Where(ConnectionStatusManager.IsExpiredSoftwareRenewal);
            }
            else if (showExpiring)
            {
                conns =
                    Kernel.ConnectionService.ConnectionsCache.Where(ConnectionStatusManager.IsExpiringSoftwareRenewal);
            }
            else
                return null;

            // ToList runs the lazy Where query so the sorted result matches the List<Connection>
            // cast in Generate.
            return conns.OrderBy(a => a.GroupMain).ThenBy(a => a.NameExpanded).ToList();
        }
    }
}
