/*
 * Builds an HTML table report of connections, including sub-connections, whose software renewal
 * has expired or is about to expire. GetData filters the current UI engine's connections by the
 * two private flags and sorts them. Generate casts its input to that list and writes the page
 * header, a heading, one table row per match, and the footer. Expired rows show a fixed status
 * message, while expiring rows link the name to the connection and show the time remaining.
 */
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ConnectionExpiredSoftwareReportDescriptor : ReportDescriptor
    {
        /// <summary>
        /// Both flags gate the filter in GetData and the row kinds in Generate; with both false,
        /// GetData returns null and Generate then produces a result with no HTML.
        /// </summary>
        bool showExpired = true;
        bool showExpiring = true;

        public ConnectionExpiredSoftwareReportDescriptor()
        {
            this.ReportID = new Guid("{05C7C42E-4004-4215-986F-EE12838C37EE}");
            this.ReportType = ReportType.ExpiredSoftware;
            this.Name = Properties.BusinessResources.ReportType_ConnectionExpiredSoftware;
            this.SvgName = SvgNames.Software;
            this.Category = ReportCategory.Status;
        }

        protected override ReportResult Generate(object data, ReportParameterInfo parameter)
        {
            // A null input, such as GetData returns when both flags are off, yields a result whose
            // content is null rather than an empty table.
            if (data == null)
                return new ReportResult(this, null, parameter);

            // The cast requires the list type GetData builds; any other type throws
            // InvalidCastException.
            var lst = (List<Connection>)data;
            StringBuilder sb = new StringBuilder();

            HtmlHeader(sb, Title, ReportID);
            HtmlH1(sb, Title, "Header" + ApplicationService.Descriptor.ApplicationTag);
            HtmlTableStart(sb);
            HtmlTableHeader(sb, new string[] { Properties.UIResources.lblFolder, Properties.UIResources.lblName, Properties.UIResources.lblExpiration, Properties.UIResources.lblStatus }, "HeaderRow");

            // The two checks are independent, so a connection matching both the expired and the
            // expiring test would get two rows.
            foreach (var c in lst)
            {
                //expired
                if (showExpired && c.IsExpiredSoftwareRenewal)
                {
                    HtmlTableRowStart(sb);
                    HtmlTableColumn(sb, c.GroupMain);
                    HtmlTableColumn(sb, c.GetNameExpanded());
                    HtmlTableColumn(sb, FormatManager.FormatDate(c.DataEntry.SoftwareExpiration));
                    HtmlTableColumn(sb, Properties.MsgResources.NotiticationExpiredRenewal);
                    HtmlTableRowEnd(sb);
                }

                //expiring
                if (showExpiring && c.IsExpiringSoftwareRenewal)
                {
                    // Unlike the expired row, the name cell here is a link to the connection, and
                    // the last cell shows time remaining rather than a status text.
                    HtmlTableRowStart(sb);
                    HtmlTableColumn(sb, c.GroupMain);
                    HtmlTableColumnURL(sb, c.GetNameExpanded(), c);
                    HtmlTableColumn(sb, FormatManager.FormatDate(c.DataEntry.SoftwareExpiration));
                    // A missing expiration date is replaced by today, so the remaining time is
                    // measured from today's date itself.
                    HtmlTableColumn(sb, FormatManager.GetRemaining(c.DataEntry.SoftwareExpiration??DateTime.Today));
                    HtmlTableRowEnd(sb);
                }
            }

            HtmlTableEnd(sb);
            HtmlFooter(sb);
            return new ReportResult(this, sb.ToString(), parameter);
        }



        /// <summary>
        /// The flags pick one of three predicates; the same flags are checked again in Generate, so
        /// rows there match what was selected here.
        /// </summary>
        protected override object GetData(ReportParameterInfo parameter)
        {
            IEnumerable<Connection> connections;
            if (showExpired && showExpiring)
                connections = EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections.Where(ConnectionStatusManager.IsExpiredOrExpiringSoftwareRenewal);
            else if (showExpired)
                connections = EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections.Where(ConnectionStatusManager.IsExpiredSoftwareRenewal);
            else if (showExpiring)
                connections = EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections.Where(ConnectionStatusManager.IsExpiringSoftwareRenewal);
            else
                return null;

            // Sorting by main group first, then by expanded name, keeps each folder's connections
            // together and alphabetized in the table.
            return connections
                .OrderBy(connection => connection.GroupMain)
                .ThenBy(connection => connection.GetNameExpanded())
                .ToList();
        }
    }
}
