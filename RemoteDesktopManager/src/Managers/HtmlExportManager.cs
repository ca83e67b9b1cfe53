using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Gateway to the HTML export service; helpers format values for exported rows.
    /// </summary>
    static class HtmlExportManager
    {
        internal static Color ActionButtonColor => Kernel.HtmlExportService.ActionButtonColor;

        internal static string GetImageFromConnection(Connection connection) => Kernel.HtmlExportService.GetImageFromConnection(connection);

        /// <summary>
        /// A nullable date is passed through, so the service handles a missing date. The short
        /// format is the default.
        /// </summary>
        internal static string GetRowValueDate(DateTime? dateTime, bool longDateFormat = false) => Kernel.HtmlExportService.GetRowValueDate(dateTime, longDateFormat);

        internal static string ImageToBase64WithHtmlTag(Image image) => Kernel.HtmlExportService.ImageToBase64WithHtmlTag(image);

        /// <summary>
        /// By default the time is treated as not UTC and the suffix is added.
        /// </summary>
        internal static string GetRowValueDateAgo(DateTime? dateTime, bool isUtc = false, bool addSuffix = true) => Kernel.HtmlExportService.GetRowValueDateAgo(dateTime, isUtc, addSuffix);

        internal static string Export(List<Connection> connections, string exportPath, HtmlExportParameters parameters) => Kernel.HtmlExportService.Export(connections, exportPath, parameters);

        /// <summary>
        /// A date written as text is shown as the other dates are; text that is no date is shown as it is.
        /// </summary>
        internal static string GetRowValueDate(string value) => DateTime.TryParse(value, out var date) ? GetRowValueDate(date) : value;

        internal static void WriteItemContentStart(string htmlStyleName, StringBuilder div) => Kernel.HtmlExportService.WriteItemContentStart(htmlStyleName, div);

        internal static void WriteItemContentEnd(StringBuilder div) => Kernel.HtmlExportService.WriteItemContentEnd(div);

        internal static string GetItemContentStart(string htmlStyleName)
        {
            var div = new StringBuilder();
            WriteItemContentStart(htmlStyleName, div);
            return div.ToString();
        }

        /// <summary>
        /// A section's title: its icon (SVG markup), header and subtitle.
        /// </summary>
        internal static void WriteTitleSection(string header, string title, string svg, StringBuilder html) =>
            html.Append("<div class=\"section-title\">").Append(svg).Append("<span class=\"title-style\">").Append(WebUtility.HtmlEncode(header))
                .Append("</span><small>").Append(WebUtility.HtmlEncode(title)).Append("</small></div>\n");

        /// <summary>
        /// A row of a label and a value, both given as HTML (GetRowLabel, GetRowValue); no value makes a heading row.
        /// </summary>
        internal static string GetRow(string label, string value) => "<div class=\"row\">" + label + value + "</div>\n";

        /// <summary>
        /// The label's text, with its comment (HTML) shown under it.
        /// </summary>
        internal static string GetRowLabel(string name, string className = null, string comment = null) =>
            "<div class=\"row-label " + WebUtility.HtmlEncode(className) + "\">" + WebUtility.HtmlEncode(name)
            + (string.IsNullOrEmpty(comment) ? string.Empty : "<div class=\"row-comment\">" + comment + "</div>") + "</div>";

        internal static string GetRowValue(string value, string className) => "<div class=\"row-value " + WebUtility.HtmlEncode(className) + "\">" + WebUtility.HtmlEncode(value) + "</div>";

        /// <summary>
        /// A link to the address, showing the text; nothing without an address.
        /// </summary>
        internal static string GetRowValueHref(string href, string text) =>
            string.IsNullOrWhiteSpace(href) ? string.Empty : "<a href=\"" + WebUtility.HtmlEncode(href) + "\">" + WebUtility.HtmlEncode(text) + "</a>";

        /// <summary>
        /// A table of the columns (text) and rows (each cell given as HTML); nothing when there are no rows, unless asked.
        /// </summary>
        internal static string GetRowTable(string[] cols, string[][] rows, bool showWhenNoData)
        {
            if ((rows == null || rows.Length == 0) && !showWhenNoData)
                return string.Empty;

            return "<table><tr>" + string.Concat(cols.Select(c => "<th>" + WebUtility.HtmlEncode(c) + "</th>")) + "</tr>"
                + string.Concat((rows ?? Array.Empty<string[]>()).Select(r => "<tr>" + string.Concat(r.Select(v => "<td>" + v + "</td>")) + "</tr>")) + "</table>";
        }

        /// <summary>
        /// The page shown in place of a sealed entry's export: only that the entry is sealed.
        /// </summary>
        internal static string Sealed(ConnectionEngine engine, Connection connection, HtmlExportParameters parameters)
            => "<html><body><p>" + System.Net.WebUtility.HtmlEncode(string.Format(Properties.MsgResources.TheEntryXIsSealed, connection?.Name)) + "</p></body></html>";
    }
}
