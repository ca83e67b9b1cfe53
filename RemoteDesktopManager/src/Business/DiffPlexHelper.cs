using System.Net;
using System.Text;

using DiffPlex;
using DiffPlex.DiffBuilder;
using DiffPlex.DiffBuilder.Model;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Renders two texts side by side as one HTML page, line by line, through DiffPlex. The header is the
    /// page's template or style text (read from the resources by the callers) and goes into the page's head.
    /// </summary>
    public static class DiffPlexHelper
    {
        public static string GenerateDiffHtml(string leftTitle, string leftText, string rightTitle, string rightText, string header)
        {
            var model = new SideBySideDiffBuilder(new Differ()).BuildDiffModel(leftText ?? string.Empty, rightText ?? string.Empty);
            var html = new StringBuilder("<!DOCTYPE html><html><head><meta charset=\"utf-8\"/>");
            html.Append(header ?? string.Empty);
            html.Append("</head><body><table class=\"diff\"><tr><th></th><th>").Append(WebUtility.HtmlEncode(leftTitle))
                .Append("</th><th></th><th>").Append(WebUtility.HtmlEncode(rightTitle)).Append("</th></tr>");
            for (var i = 0; i < model.OldText.Lines.Count; i++)
            {
                html.Append("<tr>");
                AppendLine(html, model.OldText.Lines[i]);
                AppendLine(html, model.NewText.Lines[i]);
                html.Append("</tr>");
            }

            return html.Append("</table></body></html>").ToString();
        }

        private static void AppendLine(StringBuilder html, DiffPiece line)
        {
            html.Append("<td class=\"line\">").Append(line.Position?.ToString() ?? string.Empty)
                .Append("</td><td class=\"").Append(line.Type.ToString().ToLowerInvariant()).Append("\">");
            if (line.Type == ChangeType.Modified && line.SubPieces.Count > 0)
            {
                foreach (var piece in line.SubPieces)
                {
                    var text = WebUtility.HtmlEncode(piece.Text);
                    html.Append(piece.Type == ChangeType.Unchanged ? text : "<span class=\"" + piece.Type.ToString().ToLowerInvariant() + "\">" + text + "</span>");
                }
            }
            else
            {
                html.Append(WebUtility.HtmlEncode(line.Text));
            }

            html.Append("</td>");
        }
    }
}
