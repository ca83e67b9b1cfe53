using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

// ReSharper disable once CheckNamespace
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The HTML export Kernel hands out (HtmlExportManager's service): a plain HTML page of the entries' overview
    /// rows, as their kinds' descriptors give them (ExportToHtml), with the helpers that format values for the rows.
    /// The tree ships no page script, so a password row shows no value: only its encrypted data is carried.
    /// </summary>
    public class HtmlExportService : IHtmlExportService
    {
        public string ServiceName => "HtmlExportService";

        /// <summary>
        /// The colour the rows' action button icons are drawn in: a neutral grey (the tree names no colour for them).
        /// </summary>
        public Color ActionButtonColor => Color.FromArgb(0x80, 0x80, 0x80);

        /// <summary>
        /// The page: the title, then each entry with its image, name, folder and rows.
        /// </summary>
        public string Export(List<Connection> connections, string title, HtmlExportParameters parameters)
        {
            parameters ??= new HtmlExportParameters();
            var html = new StringBuilder("<!DOCTYPE html>\n<html>\n<head>\n<meta charset=\"utf-8\"/>\n")
                .Append("<title>").Append(Encode(title)).Append("</title>\n")
                .Append("<style>body{font-family:sans-serif;")
                .Append(parameters.Appearance == HtmlExportAppearance.Dark ? "background:#1e1e1e;color:#e0e0e0;" : "background:#ffffff;color:#202020;")
                .Append("}table{border-collapse:collapse}td,th{padding:2px 8px;text-align:left;vertical-align:top}.item-label{font-weight:bold}</style>\n")
                .Append("</head>\n<body>\n<h1>").Append(Encode(title)).Append("</h1>\n");

            foreach (var connection in connections ?? new List<Connection>())
            {
                WriteItemContentStart("item", html);
                html.Append("<h2>").Append(GetImageFromConnection(connection)).Append(Encode(connection.Name)).Append("</h2>\n");
                if (!string.IsNullOrEmpty(connection.Group))
                {
                    html.Append("<div class=\"item-group\">").Append(Encode(connection.Group)).Append("</div>\n");
                }

                html.Append("<table>\n");
                foreach (var row in Rows(connection, parameters))
                {
                    WriteRow(row, html);
                }

                if (parameters.IsIncludeCreationMetadata)
                {
                    var createdBy = string.IsNullOrEmpty(connection.CreatedBy) ? string.Empty : " (" + connection.CreatedBy + ")";
                    WriteRow(new OverviewRow { ClassName = "CreationDateTime", Label = UIResources.lblCreationDate, Value = GetRowValueDate(connection.CreationDateTime, true) + createdBy }, html);
                }

                html.Append("</table>\n");
                WriteItemContentEnd(html);
            }

            return html.Append("</body>\n</html>\n").ToString();
        }

        public string GetImageFromConnection(Connection connection) => connection == null ? string.Empty : ImageToBase64WithHtmlTag(ImageManager.GetSmallImage(connection));

        /// <summary>
        /// A table of the columns and rows; nothing when there are no rows, unless asked.
        /// </summary>
        public string GetRowTable(string[] cols, string[][] rows, bool showWhenNoData = false)
        {
            if ((rows == null || rows.Length == 0) && !showWhenNoData)
            {
                return string.Empty;
            }

            var table = new StringBuilder("<table><tr>");
            foreach (var col in cols ?? Array.Empty<string>())
            {
                table.Append("<th>").Append(Encode(col)).Append("</th>");
            }

            table.Append("</tr>");
            foreach (var row in rows ?? Array.Empty<string[]>())
            {
                table.Append("<tr>").Append(string.Concat(row.Select(value => "<td>" + Encode(value) + "</td>"))).Append("</tr>");
            }

            return table.Append("</table>").ToString();
        }

        public string GetRowValueDate(DateTime? dateTime, bool longDateFormat = false) => FormatManager.FormatDate(dateTime, longDateFormat);

        /// <summary>
        /// How long ago the date was (FormatManager's form: the date itself once over a day). This version's resources
        /// hold no "ago" text, so addSuffix adds none.
        /// </summary>
        public string GetRowValueDateAgo(DateTime? dateTime, bool isUtc, bool addSuffix)
            => dateTime == null ? string.Empty : FormatManager.ToAgoString(isUtc ? dateTime.Value.ToLocalTime() : dateTime.Value);

        /// <summary>
        /// An img tag holding the image's encoded bytes; empty for an image that is only a name.
        /// </summary>
        public string ImageToBase64WithHtmlTag(Image image)
        {
            var data = image?.Data;
            if (data == null || data.Length == 0)
            {
                return string.Empty;
            }

            var mime = data[0] == '<' ? "image/svg+xml" : data.Length > 1 && data[0] == 0xFF && data[1] == 0xD8 ? "image/jpeg" : "image/png";
            return $"<img src=\"data:{mime};base64,{Convert.ToBase64String(data)}\"/>";
        }

        public string ToDateString(DateTime? dateTime) => FormatManager.FormatDate(dateTime);

        public void WriteItemContentEnd(StringBuilder div) => div.Append("</div>\n");

        public void WriteItemContentStart(string htmlStyleName, StringBuilder div) => div.Append("<div class=\"").Append(Encode(htmlStyleName)).Append("\">\n");

        /// <summary>
        /// The rows the entry's kind gives: its connector's, or for a data entry those of each of its kinds.
        /// </summary>
        private static IEnumerable<OverviewRow> Rows(Connection connection, HtmlExportParameters parameters)
        {
            if (connection.ConnectionType == ConnectionType.DataEntry)
            {
                return connection.DataEntry.ConnectionTypes
                    .SelectMany(info => DataEntryConnectionTypeManager.Find(info.DataEntryConnectionType, info.SubConnectionType)?.ExportToHtml(connection, parameters) ?? Array.Empty<OverviewRow>());
            }

            return Kernel.ConnectionTypeService.FindConnector(connection.ConnectionType, connection.ConnectionSubType)?.ExportToHtml(connection, parameters) ?? Array.Empty<OverviewRow>();
        }

        private void WriteRow(OverviewRow row, StringBuilder html)
        {
            switch (row)
            {
                case null:
                case OverviewRowSpace:
                    html.Append("<tr><td colspan=\"2\">&nbsp;</td></tr>\n");
                    return;
                case OverviewTable table:
                    html.Append("<tr><td colspan=\"2\">")
                        .Append(GetRowTable(table.Headers, table.Rows?.Select(r => r.Select(e => e.IsPassword ? string.Empty : e.Value).ToArray()).ToArray()))
                        .Append("</td></tr>\n");
                    return;
            }

            html.Append("<tr class=\"").Append(Encode(row.ClassName)).Append("\"><td class=\"item-label\">").Append(Encode(row.Label)).Append("</td><td>");
            switch (row)
            {
                case OverviewRowPassword password:
                    html.Append("<span id=\"").Append(Encode(password.ID)).Append("\" data-encrypted=\"").Append(Encode(password.EncryptedData)).Append("\">&bull;&bull;&bull;&bull;&bull;&bull;</span>");
                    break;
                case OverviewRowHref link when !string.IsNullOrEmpty(link.Href):
                    html.Append("<a href=\"").Append(Encode(link.Href)).Append("\">").Append(Encode(row.Value)).Append("</a>");
                    break;
                case OverviewRowHtmlDocument:
                    html.Append(row.Value);
                    break;
                default:
                    html.Append(Encode(row.Value));
                    break;
            }

            html.Append("</td></tr>\n");
        }

        private static string Encode(string value) => WebUtility.HtmlEncode(value ?? string.Empty);
    }
}
