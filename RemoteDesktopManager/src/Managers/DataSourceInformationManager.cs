/*
 * Builds HTML fragments into a caller's StringBuilder to show data source information, and wraps a
 * data source's own HTML into a full XHTML page. BeginTable opens a container div, an optional
 * title div, a table and a tbody. The row methods then each append one tr. EndTable closes the
 * tbody, table and div, so each BeginTable needs exactly one matching EndTable.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public static class DataSourceInformationManager
	{

		/// <summary>
		/// Writes nothing when the builder or the name is null or empty; an empty cssClass gives a
		/// div with no class attribute.
		/// </summary>
		public static void AddHeader(StringBuilder sb, string name, string cssClass = @"HeaderTitle")
		{
			if (sb == null)
			{
				return;
			}

			if (string.IsNullOrEmpty(name))
			{
				return;
			}

			if (string.IsNullOrEmpty(cssClass))
			{
				sb.AppendFormat(@"<div>{0}</div>", name);
			}
			else
			{
				sb.AppendFormat(@"<div class=""{1}"">{0}</div>", name, cssClass);
			}
			sb.AppendLine();
		}

		public static void AddHeaderRow(StringBuilder sb, IEnumerable<string> values, string cssClass = "label")
		{
			// Turns the sequence into a list once, so Count, First and Skip don't enumerate the
			// source again; an empty sequence writes no row.
			values = values.ToList();
			if (values.Count() == 0)
			{
				return;
			}

			sb.AppendLine(@"<tr>");

			// The first value is the row label and also gets the small class. For example, values
			// {"Name","A","B"} give three cells: "Name" with class "label small", and the other
			// two with class "label".
			var name = values.First();
			sb.AppendFormat(@"<td class=""{1} small"">{0}</td>", name, cssClass);
			sb.AppendLine();

			values.Skip(1).ForEach(v =>
			{
				sb.AppendFormat(@"<td class=""{1}"">{0}</td>", v, cssClass);
				sb.AppendLine();
			});

			sb.AppendLine(@"</tr>");
		}

		/// <summary>
		/// Has the same shape as AddHeaderRow, but the first cell takes cssClassFirstItem and gets
		/// no small class.
		/// </summary>
		public static void AddRow(StringBuilder sb, IEnumerable<string> values, string cssClassFirstItem = "value", string cssClass = "value")
		{
			values = values.ToList();
			if (values.Count() == 0)
			{
				return;
			}

			sb.AppendLine(@"<tr>");

			var name = values.First();
			sb.AppendFormat(@"<td class=""{1}"">{0}</td>", name, cssClassFirstItem);
			sb.AppendLine();

			values.Skip(1).ForEach(v =>
			{
				sb.AppendFormat(@"<td class=""{1}"">{0}</td>", v, cssClass);
				sb.AppendLine();
			});

			sb.AppendLine(@"</tr>");
		}

		/// <summary>
		/// Spacer row: one empty blank cell spanning colSpan columns. The default of three matches
		/// the label, value and subvalue cells of the other AddRow overloads.
		/// </summary>
		public static void AddRow(StringBuilder sb, int colSpan = 3)
		{
			if (sb == null)
			{
				return;
			}

			sb.AppendLine(@"<tr>");
			sb.AppendFormat(@"<td class=""blank"" colspan=""{0}"" />", colSpan);
			sb.AppendLine();
			sb.AppendLine(@"</tr>");
		}

		public static void AddRow(StringBuilder sb, string label, bool value, string subValue = null)
		{
			if (sb == null)
			{
				return;
			}

			sb.AppendLine(@"<tr>");
			sb.AppendFormat(@"<td class=""label small"">{0}</td>", label);
			sb.AppendLine();
			// True renders a filled square with class success; false renders an empty square with
			// class fail.
			sb.AppendFormat(@"<td class=""value {0}"">{1}</td>", value ? @"success" : "fail", value ? @"■" : @"□");
			sb.AppendLine();
			// An empty third cell keeps the row at three columns when there is no subValue.
			if (string.IsNullOrEmpty(subValue))
			{
				sb.Append(@"<td></td>");
			}
			else
			{
				sb.AppendFormat(@"<td class=""subvalue"">{0}</td>", subValue);
			}
			sb.AppendLine();
			sb.AppendLine(@"</tr>");
		}

		public static void AddRow(StringBuilder sb, string label, string value, string subValue = null, string valueToolTip = null, string subValueToolTip = null)
		{
			if (sb == null)
			{
				return;
			}

			sb.AppendLine(@"<tr>");
			sb.AppendFormat(@"<td class=""label small"">{0}</td>", label);
			sb.AppendLine();
			// The title attribute is added only when a tooltip is given; for example, valueToolTip
			// "x" gives <td class="value" title="x">.
			sb.AppendFormat(@"<td class=""value""{1}>{0}</td>", value, string.IsNullOrEmpty(valueToolTip)?string.Empty :string.Format(" title=\"{0}\"", valueToolTip));
			sb.AppendLine();
			if (string.IsNullOrEmpty(subValue))
			{
				sb.Append(@"<td></td>");
			}
			else
			{
				sb.AppendFormat(@"<td class=""subvalue""{1}>{0}</td>", subValue, string.IsNullOrEmpty(subValueToolTip) ? string.Empty : string.Format(" title=\"{0}\"", subValueToolTip));
			}
			sb.AppendLine();
			sb.AppendLine(@"</tr>");
		}

		/// <summary>
		/// Writes a label cell plus one cell spanning the other two columns, which holds a single
		/// bar.
		/// </summary>
		public static void AddRowBarChart(StringBuilder sb, string label, double percent, string description)
		{
			sb.AppendLine(@"<tr>");
			sb.AppendFormat(@"<td class=""label small"">{0}</td>", label);
			sb.AppendLine();

			sb.AppendLine(@"<td class=""blank"" colspan=""2"">");
			sb.AppendLine(@"<div class=""colcontainer"">");

			// Invariant culture keeps a decimal point in the CSS width; percent 42.37 gives
			// "width: 42.4%", and a percent of 100 or more adds the full class.
			sb.AppendFormat(CultureInfo.InvariantCulture, @"<div class=""col green{2}"" style=""width: {0:0.0}%; ""><span style=""white-space: pre;"">{1}</span></div>", percent, description, percent >= 100 ? " full" : string.Empty);
			sb.AppendLine();

			sb.AppendLine(@"</div>");

			sb.AppendLine(@"</td>");
			sb.AppendLine(@"</tr>");

		}

		/// <summary>
		/// Opens a div with the given class and writes name right after the opening tag; it appends
		/// no closing tag.
		/// </summary>
		public static void BeginHeader(StringBuilder sb, string name, string cssClass = "Container")
		{
			BeginTag(sb, "div", cssClass, name);
		}

		/// <summary>
		/// AddHeader skips the title when name is null or empty, so only the div, table and tbody
		/// are opened.
		/// </summary>
		public static void BeginTable(StringBuilder sb, string name = null, string cssClass1 = "Container", string cssClass2 = "title", string cssClass3 = null)
		{
			if (sb == null)
			{
				return;
			}

			BeginDiv(sb, cssClass1);

			AddHeader(sb, name, cssClass2);

			BeginTable2(sb, cssClass3);
		}

		public static void EndTable(StringBuilder sb)
		{
			if (sb == null)
			{
				return;
			}

			sb.AppendLine(@"</tbody>");
			sb.AppendLine(@"</table>");
			sb.AppendLine(@"</div>");
		}

		/// <summary>
		/// Returns null when there is no data source. Otherwise it returns a standalone XHTML
		/// document titled with the source's name and type, whose body is its Information HTML.
		/// </summary>
		public static string Export(BaseConnectionDataSource dataSource)
		{
			if (dataSource == null)
			{
				return null;
			}

			StringBuilder sb = new StringBuilder();
			var html = dataSource.Information.GetHtml();
			
			sb.AppendLine(@"<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Strict//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd"">");
			sb.AppendLine(@"<html xmlns=""http://www.w3.org/1999/xhtml"">");
			sb.AppendLine(@"<head>");
			sb.AppendFormat(@"    <title>{0} ({1})</title>", dataSource.Name, dataSource.DataSourceType);
			sb.AppendLine();
			// The embedded stylesheet resource is inlined in the head after
			// ManifestManager.PrepareCssText processes it.
			sb.Append(ManifestManager.PrepareCssText(ManifestManager.GetText(@"Daldevel.RemoteDesktopManager.Resources.CSS.MyDataSourceInformationHtmlStyle.css")));
			sb.AppendLine();
			sb.AppendLine(@"</head>");
			sb.AppendLine(@"<body>");
			sb.Append(html);
			sb.AppendLine();
			sb.AppendLine(@"</body>");
			sb.AppendLine(@"</html>");

			return sb.ToString();
		}




		private static void BeginDiv(StringBuilder sb, string cssClass)
		{
			BeginTag(sb, "div", cssClass);
		}

		private static void BeginTable2(StringBuilder sb, string cssClass)
		{
			BeginTag(sb, "table", cssClass);
			BeginTag(sb, "tbody");
		}

		/// <summary>
		/// Writes only the opening tag, with a class attribute when cssClass is non-empty and
		/// optional text right after it; a null builder or an empty tag writes nothing.
		/// </summary>
		private static void BeginTag(StringBuilder sb, string tag, string cssClass = null, string value = null)
		{
			if (sb == null)
			{
				return;
			}

			if (string.IsNullOrEmpty(tag))
			{
				return;
			}

			if (string.IsNullOrEmpty(cssClass))
			{
				sb.AppendFormat(@"<{0}>", tag);
			}
			else
			{
				sb.AppendFormat(@"<{0} class=""{1}"">", tag, cssClass);
			}

			if (!string.IsNullOrEmpty(value))
			{
				sb.Append(value);
			}
			sb.AppendLine();
		}

	}
}
