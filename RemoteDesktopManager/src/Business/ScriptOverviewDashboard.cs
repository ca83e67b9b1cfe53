
/*
 * Defines the data behind a dashboard page. A model carries titles, action labels with their SVG
 * icons, warnings and three kinds of card that share a widget id, link and title. Entry cards list
 * items and can nest child cards, info cards show a count, and pie chart cards hold colored
 * sectors with text and percent. Items and warnings can carry action buttons.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class DashboardCard
    {
        public string DashboardWidgetID;
        public string Hyperlink { get; set; }
        public string Title { get; set; }
    }

    public class DashboardEntryCard : DashboardCard
    {
        /// <summary>
        /// Cards can nest through ChildCards, so walking every card means recursing into each child
        /// array.
        /// </summary>
        public DashboardEntryCard[] ChildCards { get; set; }

        public DashboardEntryItem[] Items { get; set; }

        /// <summary>
        /// Kept as a string, apart from Items, so it need not equal Items.Length.
        /// </summary>
        public string ItemsLength { get; set; }
    }

    public class DashboardEntryItem
    {
        public string Details;
        public string ImageData;
        public bool IsCurrentVault;
        public string SVGData;
        public string Title;
        public string Url;
        public string Value;
        public string ValueDetails;
        public ActionButton[] ActionButtons { get; set; }

        public DashboardEntryItemStatus Status { get; set; }
    }

    public class DashboardInfoCard : DashboardCard
    {
        public string Color;
        public int Count;
        public string SpecialCount;
        public string SVGData;
        public string ClassName { get; set; }
    }

    public class DashboardPieChartCard : DashboardCard
    {
        public class PieSector
        {
            public string Color;
            public string Text;
            public float Percent { get; set; }
        }

        public PieSector[] PieSectors;
    }

    public class DashboardWarning
    {
        public object Tag { get; set; }
        public string Id { get; set; }
        public string Message { get; set; }
        public ActionButton[] ActionButtons { get; set; }
        public bool DisableHideWarning { get; set; }
        public bool IsError { get; set; }

        /// <summary>
        /// The link the warning offers (the macOS dashboard), and its text.
        /// </summary>
        public string Url { get; set; }
        public string LinkMessage { get; set; }
    }

    public class DashboardModel
    {
        public string CustomizeDashboardLayout;
        public string CustomizeDashboardLayoutLabel;
        public string CustomizeDashboardLayoutSVGData;
        public string DashboardTitle;
        /// <summary>
        /// All card and warning collections are arrays that stay null until the producer fills
        /// them.
        /// </summary>
        public DashboardWarning[] DashboardWarnings;
        public DashboardEntryCard[] EntriesCards;
        public DashboardInfoCard[] InfoCards;
        public DashboardPieChartCard[] PieChartCards;
        public string RefreshDashboard;
        public string RefreshSVGData;
        public string SaveAs;
        public string SaveAsSVGData;
    }
}
