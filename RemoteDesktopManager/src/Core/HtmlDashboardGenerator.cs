/*
 * Renders a dashboard definition as one self-contained HTML page and returns it as a UTF-8 string.
 * Generate opens the root html tag scope, then the head (title, theme-dependent inline CSS, two
 * small script helpers) and the body, where a title bar is followed by one div per row and one div
 * per panel. Each panel gets a shared header, and its content is picked by its runtime type:
 * simple value, pie chart or list. All markup goes through nested HtmlWriter scopes, so the order
 * of using blocks fixes both nesting and closing-tag order. Text from the definition is
 * HTML-encoded, and link targets first pass through LinkTarget.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Core
{
    public class HtmlDashboardGenerator
    {
        /// <summary>
        /// The string is read only after the html scope has been disposed, so the page's closing
        /// tag has already been written by then. The bytes are decoded as UTF-8, which matches the
        /// charset declared in the head.
        /// </summary>
        public string Generate(Daldevel.RemoteDesktopManager.Business.HtmlDashboardDefinition definition)
        {
	        using (var stream = new MemoryStream())
	        {
		        using (var html = new HtmlWriter(stream, ' ', 4))
		        {
		            using (html.PushTag("html"))
		            {
		                WriteHead(html);
		                WriteBody(html, definition);
		            }

		            return Encoding.UTF8.GetString(stream.ToArray());
                }
	        }
        }

        /// <summary>
        /// Reads an embedded text resource by name. Any failure yields an empty string, so the page
        /// still renders, just with an empty style block.
        /// </summary>
        private static string LoadCss(string name)
        {
            try
            {
                return ManifestManager.GetText(name);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds a "#RRGGBB" code with two uppercase hex digits per channel. Alpha is ignored. For
        /// example, R=255, G=128, B=0 gives "#FF8000", and R=5 gives "05", not "5".
        /// </summary>
        private string ColorToHex(Daldevel.Drawing.Color color)
        {
	        var components = new List<string>();
	        components.Add(color.R.ToString("X2"));
	        components.Add(color.G.ToString("X2"));
	        components.Add(color.B.ToString("X2"));

	        var code = "#";

	        foreach (var c in components)
	        {
		        code += c;
	        }
            
            return code;
        }

        private void WriteHead(HtmlWriter html)
        {
            using (html.PushTag("head"))
            {
            	WriteTitle(html);
                WriteCss(html);
                WriteJavaScript(html);
            }
        }

        private void WriteTitle(HtmlWriter html)
        {
	        html.WriteLine("<meta charset=\"UTF-8\"> <title>Contoso Remote Desktop Manager</title>");
        }

        /// <summary>
        /// The current UI theme picks either the dark or the light stylesheet. Its contents are
        /// written inline, so the page needs no external files.
        /// </summary>
        private void WriteCss(HtmlWriter html)
        {
            using (html.PushTag("style", "type=\"text/css\""))
            {
				if (UIService.Theme == Theme.Dark)
                {
                    html.WriteLine(LoadCss("Styles/DashboardDark.css"));
                }
                else
                {
                    html.WriteLine(LoadCss("Styles/DashboardLight.css"));
                }
            }
        }

        /// <summary>
        /// Emits two page functions. gotoAddEntry navigates to a fixed application URI. loadAction
        /// reads the value of the element whose id is passed in and navigates to it, so that
        /// element's value must already hold a URL.
        /// </summary>
        private void WriteJavaScript(HtmlWriter html)
        {
            using (html.PushTag("script", "type=\"text/javascript\""))
            using (html.PushIndent("/* <![CDATA[ */", "        // "))
            {
                html.WriteLine("function gotoAddEntry () {");
                using (html.PushIndent("  "))
                {
                    html.WriteLine("window.location.href='daldevel://DaldevelQuickConnect/addhost/';");
                }
                html.WriteLine("}");
                html.WriteLine();
                html.WriteLine("function loadAction (action) {");
                using (html.PushIndent("  "))
                {
                    html.WriteLine("var payload = document.getElementById(action).value;");
                    html.WriteLine("window.location.href = payload;");
                }
                html.WriteLine("}");
            }
        }

        private void WriteBody(HtmlWriter html, Daldevel.RemoteDesktopManager.Business.HtmlDashboardDefinition definition)
        {
            using (html.PushTag("body"))
            {
                using (html.PushTag("div", null, "container"))
                {
                    using (html.PushTag("div", null, "content-wrapper"))
                    {
	                    WriteQuickConnectBar(html, definition);

                        foreach (var row in definition.Rows)
                        {
                            WritePanelRow(html, row);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A missing or empty title falls back to the localized dashboard label, which is written
        /// unencoded. A title from the definition is HTML-encoded. The add-shortcut button after it
        /// takes its URI from the protocol handler, with a theme-matched icon.
        /// </summary>
        private void WriteQuickConnectBar(HtmlWriter html, Daldevel.RemoteDesktopManager.Business.HtmlDashboardDefinition definition)
        {
            using (html.PushTag("div", null, "top-container"))
            {
                using (html.PushTag("div", null, "dashboard-title"))
                {
	                if (string.IsNullOrEmpty(definition.Title))
	                {
	                	html.WriteLine("<h1 style=\"display: inline-block\">" + UIResources.lblDashboard + "</h1>");
	                }
                    else
                    {
	                    html.WriteLine("<h1 style=\"display: inline-block\">" + HtmlEncode(definition.Title) + "</h1>");
                    }

                    var imageSource = ImageResources.GetSvgRaw(Daldevel.RemoteDesktopManager.Managers.SvgNames.SaveAs, UIService.Theme.Equals(Theme.Dark) ? "White" : "Black");
                    
                    this.WriteQuickConnectButton(html,  ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.CurrentDashboardAddShortcut, null), imageSource);
                }
            }
        }

        /// <summary>
        /// The label parameter is really the URL to navigate to. The target sits inside a
        /// single-quoted JavaScript string inside a double-quoted onclick attribute. It is
        /// therefore JavaScript-string-encoded first and then HTML-encoded, because the browser
        /// decodes the attribute before the script is parsed. imageSource is inserted as raw SVG
        /// markup.
        /// </summary>
        private void WriteQuickConnectButton(HtmlWriter html, string label, string imageSource)
        {
	        var target = HtmlEncode(HttpUtility.JavaScriptStringEncode(LinkTarget(label)));
	        html.WriteLine($"<button class=\"add_button\" onclick=\"window.location.href='{target}';\">{imageSource}</button>");
        }

        /// <summary>
        /// Before the scheme is checked, every character at or below a space (whitespace and
        /// control characters) is dropped. For example, " java\tscript:alert(1)" compacts to
        /// "javascript:alert(1)" and becomes "#". Any other URL is returned unchanged, not
        /// compacted. A null URL compacts to an empty string and comes back as null.
        /// </summary>
        private static string LinkTarget(string url)
        {
	        var compact = new string((url ?? string.Empty).Where(c => c > ' ').ToArray());
	        return compact.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase) ? "#" : url;
        }
        
        private void WritePanelRow(HtmlWriter html, Daldevel.RemoteDesktopManager.Business.HtmlDashboardRow row)
        {
            using (html.PushTag("div", null, "panel-row"))
            {
                using (html.PushTag("div", null, "panel-container"))
                {
                    foreach (var panel in row.Panels)
                    {
                        WritePanel(html, panel);
                    }
                }
            }
        }

        /// <summary>
        /// Simple panels get an extra CSS class. The header shows the encoded title and, only when
        /// Url is non-empty, an external-link button.
        /// </summary>
        private void WritePanel(HtmlWriter html, Daldevel.RemoteDesktopManager.Business.HtmlDashboardPanel panel)
        {
	        var classes = panel is Daldevel.RemoteDesktopManager.Business.HtmlDashboardSimplePanel ? "panel simple_panel" : "panel";
            
            using (html.PushTag("div", null, classes ?? ""))
            {
                using (html.PushTag("div", null, "panel_container"))
                {
                    using (html.PushTag("div", null, "panel-header"))
	                using (html.PushTag("div", null, "cap-contents-right"))
                    {
                    	html.WriteLine("<h3>" + HtmlEncode(panel.Title) + "</h3>");

                        if (!string.IsNullOrEmpty(panel.Url))
                        {
	                        using (html.PushTag("div", null, null))
	                        {
		                        var linkExternImage = ImageResources.GetSvgRaw(Daldevel.RemoteDesktopManager.Managers.SvgNames.LinkExternal, UIService.Theme.Equals(Theme.Dark) ? "White" : "Black");

		                        this.WriteQuickConnectButton(html, panel.Url, linkExternImage);
	                        }
	                        
                        }
                    }

                    using (html.PushTag("div", null, "panel_content"))
                    using (html.PushTag("div", null, "flex cap-valign center"))
                    {
                        // Each matching case returns from inside the using blocks, which still
                        // disposes them and closes every open tag. A panel of any other type
                        // leaves its content wrappers empty.
                        switch (panel)
                        {
                            case Daldevel.RemoteDesktopManager.Business.HtmlDashboardSimplePanel simplePanel:
	                            WriteSimplePanel(html, simplePanel);
                                return;
                            case Daldevel.RemoteDesktopManager.Business.HtmlDashboardPieChartPanel pieChartPanel:
	                            WritePieChartPanel(html, pieChartPanel);
                                return;
                            case Daldevel.RemoteDesktopManager.Business.HtmlDashboardListPanel listPanel:
	                            WriteListPanel(html, listPanel);
                                return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The color string, such as "#FF8000", is appended straight onto the dshpv and dshpt class
        /// names. For that color they become "dshpv#FF8000" and "dshpt#FF8000".
        /// </summary>
        private void WriteSimplePanel(HtmlWriter html, Daldevel.RemoteDesktopManager.Business.HtmlDashboardSimplePanel simplePanel)
        {
	        var color = string.Format("#{0:X2}{1:X2}{2:X2}", simplePanel.Color.R, simplePanel.Color.G, simplePanel.Color.B);
	        
                using (html.PushTag("div", null, "column-flex align-center vertical-align"))
                {
	                using (html.PushTag("div", null, null))
	                {
		                // The named icon is first looked up as a built-in SVG tinted with the
		                // panel color. If that returns nothing, a custom SVG is tried with the
		                // color as hex. The icon div is written only if one of the two lookups
		                // returns markup.
		                if (!string.IsNullOrEmpty(simplePanel.SvgIconName))
		                {
			                var rawImage = ImageResources.GetSvgRaw(simplePanel.SvgIconName, simplePanel.Color);

			                if (string.IsNullOrEmpty(rawImage))
			                {
				                rawImage = ImageResources.GetCustomSvgRaw(simplePanel.SvgIconName, ImagePaletteManager.ToHex(simplePanel.Color));
			                }

			                if (!string.IsNullOrEmpty(rawImage))
			                {
				                using (html.PushTag("div", null, "dashboard_svg_icon"))
				                {
					                html.WriteLine(rawImage);
				                }
			                }
		                }

		                using (html.PushTag("div", null, "simple_panel_text"))
		                {
			                // The optional anchor wraps only the value paragraph. It is disposed
			                // before the title is written, so the title stays outside the link.
			                // When Url is empty, link stays null and the Dispose call does
			                // nothing.
			                IDisposable link = null;
			                if (!string.IsNullOrEmpty(simplePanel.Url))
			                {
				                link = html.PushTag("a", "href='" + HtmlEncode(LinkTarget(simplePanel.Url)) + "'", null);
			                }

		                	html.WriteLine("<p class='dshpv" + color + "'>" + HtmlEncode(simplePanel.Value) + "</p>");

			                link?.Dispose();
		                	
			                html.WriteLine("<p class='dshpt" + color + "'>" + HtmlEncode(simplePanel.Title) + "</p>");
		                }
	                }
                }
        }

        /// <summary>
        /// Each slice is written as a stroke-dash rule on a circle whose circumference is 100
        /// units. The height placeholder is filled with 11. Percent is a fraction that is scaled to
        /// 0–100.
        /// </summary>
        private void WritePieChartPanel(HtmlWriter html, Daldevel.RemoteDesktopManager.Business.HtmlDashboardPieChartPanel chart)
        {
            using (html.PushTag("div", "class=\"chart\"", "simple_panel_container"))
            using (html.PushTag("div", "id=\"pie_chart\""))
            {
                using (html.PushIndent("<style>", "  "))
                {
                    html.WriteLine(string.Format(@"        
#pie_chart {{
  position: relative;
  margin: 0 auto;
  width: 165px;
  height: {0}px;
  font-size: 23px;
}}
", 11));
                
                
                    // The offset starts at 25 and, for each later slice, is moved back by the
                    // share already drawn. For example, with shares of 0.4 and 0.6, the first
                    // slice gets a dasharray of "40 60" and offset 25. pos then becomes 40, so the
                    // second slice gets "60 40" and offset 100 - 40 + 25 = 85.
                    var offset = 25f;
                    var pos = 0f;
                    foreach (var v in chart.Values)
                    {
                        var val = v.Percent * 100f;

                        var newOffset = !pos.Equals(0f) ? ((100f - pos) + offset) : offset;

                        html.WriteLine(string.Format(@"
#pie_chart .slice {{
  stroke-dasharray: {2} {3};
  stroke-dashoffset: {4};
  fill: none;
  stroke: {0};
  stroke-width: {1};
}}

", ColorToHex(v.Color), 10, val, (100f - val), newOffset));

                        pos += v.Percent * 100f;
                    }
                }
                
                
                // The legend lists each value's color swatch and encoded name, in the same order
                // as the slices.
                using (html.PushTag("legend", null, null))
                using (html.PushTag("div", null, null))
                {
                    foreach (var v in chart.Values)
                    {
                        html.WriteLine(
                            "<li><span style=\"background:"+ ColorToHex(v.Color) + "\"></span>"+HtmlEncode(v.Name)+"</li>");
                    }
                }
            }
        }

        /// <summary>
        /// An empty value list shows the "nothing to show" placeholder instead of an empty
        /// container.
        /// </summary>
        private void WriteListPanel(HtmlWriter html, Daldevel.RemoteDesktopManager.Business.HtmlDashboardListPanel panel)
        {
	        if (!panel.Values.Any())
	        {
		        WriteNothingToShow(html);
		        return;
	        }
	        
	        using (html.PushTag("div", null, "simple_panel_container"))
	        using (html.PushTag("div", null, null))
	        {
		        foreach (var v in panel.Values)
		        {
			        var value = v;
			        using (html.PushTag("div", null, null))
			        {
				        // When an item has a URL, the anchor is opened around the whole item body
				        // and closed after it. Items without a URL are written without a link.
				        IDisposable link = null;
				        if (!string.IsNullOrEmpty(value.Url))
				        {
					        link = html.PushTag("a", "href='" + HtmlEncode(LinkTarget(value.Url)) + "'", null);
				        }
				        
				        using (html.PushTag("div", null, null))
				        {
					        if (!string.IsNullOrEmpty(value.Image))
					        {
						        using (html.PushTag("div", null, null))
						        {
							        // Image is written as markup without encoding, unlike the
							        // title, details and value text below it.
							        html.WriteLine(value.Image ?? "");
						        }
					        }

					        using (html.PushTag("div", null, "text-dv-mgr"))
					        {
						        using (html.PushTag("div", null, null))
						        {
							        html.WriteLine("<span>" + HtmlEncode(value.Title) + "</span>");
							        html.WriteLine("<small>" + HtmlEncode(value.Details) + "</small>");
						        }

						        using (html.PushTag("div", null, null))
						        {
							        html.WriteLine("<span>" + HtmlEncode(value.Value) + "</span>");
						        }
					        }
				        }

				        link?.Dispose();
			        }
		        }
	        }
        }

        /// <summary>
        /// Shows an information icon that matches the theme, above the localized "nothing to show"
        /// text.
        /// </summary>
        private void WriteNothingToShow(HtmlWriter html)
        {
            using (html.PushTag("div", null, "flex vertical-align middle-align"))
            using (html.PushTag("div", null, "details"))
            {
                using (html.PushTag("div", null, null))
                {
                    html.WriteLine(ImageResources.GetSvgRaw(SvgNames.Information, UIService.Theme.Equals(Theme.Dark) ? "White" : "Black"));
                }

                using (html.PushTag("div", null, null))
                using (html.PushTag("span"))
                {
                    html.WriteLine(UIResources.lblNothingToShow);
                }
            }
        }

        /// <summary>
        /// Every text value from the definition passes through here before it is embedded in
        /// element content or attributes.
        /// </summary>
        private string HtmlEncode(string value)
        {
	        return System.Web.HttpUtility.HtmlEncode(value);
        }
    }
}
