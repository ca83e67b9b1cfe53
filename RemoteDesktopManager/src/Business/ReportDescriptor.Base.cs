using System;
using System.Net;
using System.Text;
using Daldevel.RemoteDesktopManager.Managers;
using HandlebarsDotNet;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A report the user can run: it reads its data, renders it as HTML and shows it in the report viewer.
    /// Subclasses set the identity in their constructor and override GetData and Generate; web-based reports
    /// override Execute.
    /// </summary>
    public abstract class ReportDescriptor
    {
        private const string DefaultCss = "report-v1.css";
        private const string DefaultDarkCss = "report-v1-dark.css";

        public virtual Guid ReportID { get; protected set; }
        public ReportType ReportType { get; protected set; }
        public string Name { get; protected set; }
        public ReportCategory Category { get; protected set; }
        public string SvgName { get; protected set; }
        public Daldevel.Drawing.Image ImageLarge => ImageResources.GetSvgLargeImage(SvgName);
        public Daldevel.Drawing.Image ImageSmall => ImageResources.GetSvgSmallImage(SvgName);
        public string CssName { get; protected set; }
        public virtual string Title => Name;
        /// <summary>Whether the report relies on the data source's security; set by reports that need it.</summary>
        public bool IsSecuritySupported { get; protected set; }

        private ConnectionEngine currentEngine;

        /// <summary>The engine the report reads: the one it was run with, else the UI's current one.</summary>
        public ConnectionEngine CurrentEngine { get => currentEngine ?? EngineCurrencyManager.CurrentUIEngine; set => currentEngine = value; }

        public virtual bool IsVisible() => true;

        public bool Execute(ConnectionEngine engine, bool undocked) => Execute(undocked, engine);

        /// <summary>
        /// Builds the report and opens it in the report viewer; false when nothing could be generated.
        /// </summary>
        public virtual bool Execute(bool undocked = false, ConnectionEngine engine = null)
        {
            if (engine != null)
                CurrentEngine = engine;
            var parameter = new ReportParameterInfo();
            var result = Generate(GetData(parameter), parameter);
            if (result == null)
                return false;
            LogManager.LogReportOpened(this);
            EmbeddedViewService.OpenReportViewer(this, result, ImageResources.GetSvgSmallImage(SvgName));
            return true;
        }

        /// <summary>
        /// Builds the report again with the parameters of an earlier result, without asking for new ones.
        /// </summary>
        public ReportResult Refresh(ReportParameterInfo parameter) => Generate(GetData(parameter), parameter);

        protected virtual object GetData(ReportParameterInfo parameter) => null;

        protected virtual ReportResult Generate(object data, ReportParameterInfo parameter) => new ReportResult(this, null, parameter);

        #region Styles and templates

        /// <summary>
        /// The style sheet named (a file of the HTML assets or a manifest resource) as HTML, followed by the
        /// report's own option styles when <paramref name="includeOptions"/> is set.
        /// </summary>
        public static string GetCssText(string cssName, Guid reportID, bool includeOptions)
        {
            var css = HtmlAssetManager.GetAssetHtmlCss(cssName, true);
            if (!includeOptions)
                return css;
            var options = ReportService.GetOptionReportCSS(reportID);
            return string.IsNullOrEmpty(options) ? css : css + "<style type=\"text/css\">" + options + "</style>";
        }

        /// <summary>The engine-first call form of the front end; the style sheets are the same for every engine.</summary>
        public static string GetCssText(ConnectionEngine engine, string cssName, Guid reportID, bool includeOptions) => GetCssText(cssName, reportID, includeOptions);

        /// <summary>The default report style of the current theme, as HTML.</summary>
        public static string GetCssAssetText() => GetCssText(UIService.Theme == Theme.Dark ? DefaultDarkCss : DefaultCss, Guid.Empty, false);

        /// <summary>This report's style sheet: its own, else the theme's default.</summary>
        protected string GetHtmlStyle() => !string.IsNullOrEmpty(CssName) ? CssName : UIService.Theme == Theme.Dark ? DefaultDarkCss : DefaultCss;

        /// <summary>The partial that shows a row's entry icon (its "image" value, a data URI).</summary>
        protected string GetSvgIcon() => "<img class=\"entry-icon\" src=\"{{image}}\" alt=\"\"/>";

        protected static string GetImageFromConnection(Connection connection) => HtmlExportManager.GetImageFromConnection(connection);

        /// <summary>Registers the block helper {{#eq a b}}...{{else}}...{{/eq}}, comparing the two values as text.</summary>
        protected static void HandlebarsEq(IHandlebars handlebars)
        {
            handlebars.RegisterHelper("eq", (output, options, context, arguments) =>
            {
                if (arguments.Length >= 2 && string.Equals(arguments[0]?.ToString(), arguments[1]?.ToString(), StringComparison.Ordinal))
                    options.Template(output, context);
                else
                    options.Inverse(output, context);
            });
        }

        #endregion

        #region HTML writers

        protected void HtmlHeader(StringBuilder sb, string title, Guid reportID) => HtmlHeader(sb, title, GetHtmlStyle(), reportID);

        protected void HtmlHeader(StringBuilder sb, string title, string cssName, Guid reportID)
        {
            sb.AppendLine("<!DOCTYPE html>").AppendLine("<html>").AppendLine("<head>")
              .AppendLine("<meta charset=\"utf-8\"/>")
              .Append("<title>").Append(Encode(title)).AppendLine("</title>")
              .AppendLine(GetCssText(string.IsNullOrEmpty(cssName) ? GetHtmlStyle() : cssName, reportID, true))
              .AppendLine("</head>").AppendLine("<body>");
        }

        protected static void HtmlFooter(StringBuilder sb) => sb.AppendLine("</body>").AppendLine("</html>");

        protected static void HtmlH1(StringBuilder sb, string text, string cssClass) => HtmlH1(sb, text, null, cssClass);

        protected static void HtmlH1(StringBuilder sb, string text, string suffix, string cssClass)
        {
            sb.Append("<h1").Append(ClassAttribute(cssClass)).Append('>').Append(Encode(text + suffix)).AppendLine("</h1>");
        }

        protected static void HtmlTableStart(StringBuilder sb, string cssClass = null, string id = null)
        {
            sb.Append("<table").Append(ClassAttribute(cssClass));
            if (!string.IsNullOrEmpty(id))
                sb.Append(" id=\"").Append(Encode(id)).Append('"');
            sb.AppendLine(">");
        }

        protected static void HtmlTableHeader(StringBuilder sb, string[] headers, string cssClass)
        {
            sb.Append("<tr").Append(ClassAttribute(cssClass)).Append('>');
            foreach (var header in headers)
                sb.Append("<th>").Append(Encode(header)).Append("</th>");
            sb.AppendLine("</tr>");
        }

        protected static void HtmlTableRowStart(StringBuilder sb, string cssClass = null) => sb.Append("<tr").Append(ClassAttribute(cssClass)).Append('>');

        protected static void HtmlTableRowEnd(StringBuilder sb) => sb.AppendLine("</tr>");

        protected static void HtmlTableEnd(StringBuilder sb) => sb.AppendLine("</table>");

        protected static void HtmlTableColumn(StringBuilder sb, string text, string cssClass = null, string style = null)
        {
            sb.Append("<td").Append(ClassAttribute(cssClass)).Append(StyleAttribute(style)).Append('>').Append(Encode(text)).Append("</td>");
        }

        /// <summary>A cell whose text opens the entry.</summary>
        protected static void HtmlTableColumnURL(StringBuilder sb, string text, Connection connection, string cssClass = null, string style = null)
        {
            sb.Append("<td").Append(ClassAttribute(cssClass)).Append(StyleAttribute(style)).Append("><a href=\"")
              .Append(Encode(NavigationInternalManager.GenerateOpenConnectionUri(connection))).Append("\">")
              .Append(Encode(text)).Append("</a></td>");
        }

        private static string Encode(string text) => WebUtility.HtmlEncode(text ?? string.Empty);

        private static string ClassAttribute(string cssClass) => string.IsNullOrEmpty(cssClass) ? string.Empty : " class=\"" + Encode(cssClass) + "\"";

        private static string StyleAttribute(string style) => string.IsNullOrEmpty(style) ? string.Empty : " style=\"" + Encode(style) + "\"";

        #endregion
    }
}
