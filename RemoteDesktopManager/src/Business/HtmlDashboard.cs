/*
 * Models an HTML dashboard as plain data. A definition holds a title, warnings and a list of rows;
 * each row holds panels, and each panel is a simple value tile, a list or a pie chart sharing
 * title, url, svg and visibility. Constructors copy their params arrays into new lists, so later
 * edits to a passed array do not reach the panel. Colors left unset default to the same blue, ARGB
 * from (31, 133, 235).
 */
using System.Collections.Generic;
using Daldevel.Drawing;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class HtmlDashboardDefinition
    {
        public string Title { get; set; }
        public DashboardWarning[] Warnings { get; set; }

        /// <summary>
        /// Starts as an empty list rather than null, so rows can be added right away.
        /// </summary>
        public List<HtmlDashboardRow> Rows { get; set; } = [];
    }

    public abstract class HtmlDashboardPanel
    {
        /// <summary>
        /// Every panel type in this file passes true for visible; a panel is hidden only by setting
        /// Visible afterwards.
        /// </summary>
        protected HtmlDashboardPanel(string title, bool visible = true, string url = null, string svg = null)
        {
            Svg = svg;
            Title = title;
            Url = url;
            Visible = visible;
        }

        public string Svg { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
        public bool Visible { get; set; }
    }

    public class HtmlDashboardListPanel : HtmlDashboardPanel
    {
        /// <summary>
        /// Short form for plain lists: url, svg and sorting options are null and FullSize is false,
        /// so the values can follow directly as params.
        /// </summary>
        public HtmlDashboardListPanel(string title, bool showApprovalLinks, params HtmlDashboardListValue[] values)
            : this(title, showApprovalLinks, null, null, null, false, values)
        {
        }

        /// <summary>
        /// values comes last as params, so list values are given after the optional arguments;
        /// Values becomes a new list copied from that array.
        /// </summary>
        public HtmlDashboardListPanel(string title, bool showApprovalLinks, string url = null, string svg = null, string[] sortingOptions = null, bool fullsize = false, params HtmlDashboardListValue[] values)
            : base(title, true, url, svg)
        {
            FullSize = fullsize;
            ShowApprovalLinks = showApprovalLinks;
            SortingOptions = sortingOptions;
            Values = [.. values];
        }

        public bool FullSize { get; set; }
        public bool ShowApprovalLinks { get; set; }
        public string[] SortingOptions { get; set; }
        public List<HtmlDashboardListValue> Values { get; set; }
    }

    public class HtmlDashboardPieChartPanel : HtmlDashboardPanel
    {
        public HtmlDashboardPieChartPanel(string title, string url = null, params HtmlDashboardPieChartValue[] values)
            : base(title, true, url)
        {
            Values = [.. values];
        }

        public List<HtmlDashboardPieChartValue> Values { get; set; }
    }

    public class HtmlDashboardPieChartSmallPanel : HtmlDashboardPanel
    {
        /// <summary>
        /// Score is stored as given, with no range check.
        /// </summary>
        public HtmlDashboardPieChartSmallPanel(string title, int score, string securityLevel, Color color, string url = null, params HtmlDashboardPieChartValue[] values)
            : base(title, true, url)
        {
            Score = score;

            Values = [.. values];
        }

        public int Score { get; set; }

        public List<HtmlDashboardPieChartValue> Values { get; set; }
    }

    public class HtmlDashboardPieChartValue
    {
        /// <summary>
        /// Percent is stored as given; nothing here checks that the values of one chart add up to a
        /// whole.
        /// </summary>
        public HtmlDashboardPieChartValue(string name, float percent, Color color)
        {
            Name = name;
            Percent = percent;
            Color = color;
        }

        public Color Color { get; set; }
        public string Name { get; set; }
        public float Percent { get; set; }
    }

    public class HtmlDashboardListValue
    {
        /// <summary>
        /// Only title is required; every other text stays null when omitted, while a missing color
        /// becomes the default blue (31, 133, 235).
        /// </summary>
        public HtmlDashboardListValue(string title, string value = null, string details = null, string url = null, string image = null, Color? color = null,
            string approveImage = null, string denyImage = null, string approveUrl = null, string denyUrl = null, string dropDown = null)
        {
            Title = title;
            Value = value;
            Details = details;
            this.Color = color ?? Color.FromArgb(31, 133, 235);

            this.Image = image;
            Url = url;
            this.ApproveImage = approveImage;
            this.DenyImage = denyImage;

            this.ApproveUrl = approveUrl;
            this.DenyUrl = denyUrl;

            this.DropDown = dropDown;
        }

        public string ApproveImage { get; set; }
        public string ApproveUrl { get; set; }
        public Color Color { get; set; }
        public string DenyImage { get; set; }
        public string DenyUrl { get; set; }
        public string Details { get; set; }
        public string DropDown { get; set; }
        public string Image { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
        public string Value { get; set; }
    }

    public class HtmlDashboardRow
    {
        /// <summary>
        /// Panels keep the order in which they are passed.
        /// </summary>
        public HtmlDashboardRow(params HtmlDashboardPanel[] panels)
        {
            Panels = [.. panels];
        }

        public List<HtmlDashboardPanel> Panels { get; set; }
    }

    public class HtmlDashboardSimplePanel : HtmlDashboardPanel
    {
        /// <summary>
        /// value may be any object and is stored as its ToString text, or null when null; for
        /// example an int count of 5 becomes "5". details defaults to an empty string, not null.
        /// </summary>
        public HtmlDashboardSimplePanel(string title, string svgIconName, object value, Color? color = null, string url = null, string details = "")
            : base(title, true, url)
        {
            Value = value != null ? value.ToString() : null;
            Details = details;
            SvgIconName = svgIconName;
            this.Color = color ?? Color.FromArgb(31, 133, 235);
        }

        public Color Color { get; set; }

        public string Details { get; set; }

        public string SvgIconName { get; set; }

        public string Value { get; set; }
    }
}
