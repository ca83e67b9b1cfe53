/*
 * Lets the user pick one report from a flow box of report tiles, narrowed by a category list and a
 * search text. The constructor fills the category list, then adds a tile for every visible report,
 * then installs FilterReports. On each refilter, FilterReports decides whether a tile is shown
 * from the search text, the access check, the category rules and the selected category. Search and
 * category changes invalidate the filter. OK is enabled only while exactly one tile is selected,
 * and after an Ok response the caller reads ReportDescriptor.
 */
using System;
using System.Collections.Generic;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

using Gtk;

using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows.Reports;

namespace Client.Windows.Reports
{
    public class ReportListWindow : BaseModalDialog
    {
        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly Entry txtSearchFilter;
        [Builder.Object] private readonly FlowBox fbReportTypes;
        [Builder.Object] private readonly TreeView tvReportCategory;

        /// <summary>
        /// ID of the shared-connection usage-log report, taken once from a new descriptor so
        /// HasAccess can recognize that report.
        /// </summary>
        private Guid usageLogReportID;

        public ReportListWindow(ConnectionEngine engine) : this(engine, BuilderHelper.CreateBuilder()) { }

        private ReportListWindow(ConnectionEngine engine, Builder builder) : base(engine, builder.GetRawOwnedObject(nameof(ReportListWindow)))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            usageLogReportID = (new SharedConnectionLogReportDescriptor()).ReportID;

            LoadCategories();

            LoadReports();

            fbReportTypes.FilterFunc = FilterReports;
        }

        public ReportDescriptor ReportDescriptor
        {
            get
            {
                var children = fbReportTypes.SelectedChildren;

                // Null unless exactly one tile is selected and it is a ReportTypeItem;
                // SetControlStates uses this to enable OK.
                return (children.Length == 1) ?
                    (children[0] as ReportTypeItem)?.ReportDescriptor : null;
            }
        }

        private bool IsIncludedCategory(ReportDescriptor report)
        {
            if (report == null) return false;

            // Reports that need security support are hidden when the data source lacks it, and
            // Replay reports are never listed here.
            if (!Engine.DataSource.Security.IsSupported && report.IsSecuritySupported) return false;
            if (report.Category == ReportCategory.Replay) return false;

            return true;
        }

        private bool HasAccess(ReportDescriptor report)
        {
            // Only the usage-log report can be rejected here, and only when the current role has
            // the ShowSharedConnectionsIPs right; every other report passes.
            if (report.ReportID == usageLogReportID && Engine.DefaultEngine.Role.HasAccess(SecurityRoleDataSourceRight.ShowSharedConnectionsIPs)) return false;

            return true;
        }

        private bool IsIncluded(ReportDescriptor report, Connection connection)
        {
            if (report == null) return false;

            var filter = this.txtSearchFilter.Text;

            var text = report.Name;

            // FilterReports always passes a null connection, so matching is done against the
            // report name.
            if (connection != null) text = connection.Name;

            // The search is a case-insensitive substring test: "use" matches "Usage log". An empty
            // filter or a null name skips this test.
            if (!string.IsNullOrEmpty(filter) && text != null && !text.Contains(filter, StringComparison.OrdinalIgnoreCase)) 
            {
                return false;
            }

            if (!HasAccess(report)) return false;

            if (!IsIncludedCategory(report)) return false;

            var selectedCategory = GetSelectedCategory();

            // The All row lets every category through; otherwise the report's category must equal
            // the selected one.
            return selectedCategory == ReportCategory.All || selectedCategory == report.Category;
        }

        private bool FilterReports(FlowBoxChild child)
        {
            return IsIncluded((child as ReportTypeItem)?.ReportDescriptor, null);
        }

        private void LoadCategories()
        {
            var store = this.tvReportCategory.Model as ListStore;

            if (store == null) return;

            store.Clear();

            List<ReportCategory> categories = new List<ReportCategory>();
            // The All row is always first. Each later row holds the localized category text and
            // the category value that GetSelectedCategory reads back.
            store.AppendValues(Properties.UIResources.lblAll, ReportCategory.All);

            foreach (var report in ReportManager.Reports)
            {
                // A category is listed once, and only if at least one visible report that passes
                // HasAccess and IsIncludedCategory belongs to it; the categories list prevents
                // duplicate rows.
                if (!report.IsVisible() || !HasAccess(report) || !IsIncludedCategory(report) || categories.Contains(report.Category)) continue;

                store.AppendValues(LocalizationManager.GetEnumText(report.Category), report.Category);
                categories.Add(report.Category);
            }
        }

        private void LoadReports()
        {
            foreach (var report in ReportManager.Reports)
            {
                // Tiles are created for every visible report, including ones that HasAccess or
                // IsIncludedCategory reject; FilterReports hides those.
                if (!report.IsVisible()) continue;

                this.fbReportTypes.Add(new ReportTypeItem(report));
            }
        }

        private ReportCategory GetSelectedCategory()
        {
            return WidgetUtils.GetSelectedValue<ReportCategory>(tvReportCategory, -1);
        }

        private void OnChildActivated(object sender, ChildActivatedArgs args)
        {
            // Activating a tile acts like pressing OK, but only while OK is enabled.
            if (butOk.Sensitive) butOk.Click();
        }

        private void OnSearchChanged(object sender, EventArgs args)
        {
            fbReportTypes.InvalidateFilter();
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            // Changing category changes which tiles pass the filter, so the OK state is recomputed
            // after refiltering.
            fbReportTypes.InvalidateFilter();
            SetControlStates();
        }

        private void OnOk(object sender, EventArgs args)
        {
            Respond(ResponseType.Ok);
            Hide();
        }

        private void OnReportTypeChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void SetControlStates()
        {
            butOk.Sensitive = ReportDescriptor != null;
        }
    }
}
