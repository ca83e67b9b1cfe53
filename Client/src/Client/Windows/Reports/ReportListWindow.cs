/*
 * A modal report picker that shows every visible report type in a flow box and narrows the list by
 * search text and by the category picked in a tree view. The constructor autoconnects the widgets,
 * computes the usage-log report ID, fills the category list and the report items, and only then
 * installs FilterReports. Both loaders set CurrentEngine on each report before asking whether it
 * is visible. Search and category changes invalidate the filter so that IsIncluded runs again for
 * every child. ReportDescriptor returns a value once exactly one item is selected, and that same
 * condition enables Ok.
 */
using System;
using System.Collections.Generic;
using Gtk;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Windows.Reports {
	public class ReportListWindow : BaseModalDialog {
		[Builder.ObjectAttribute] private readonly Button butOk;
		[Builder.ObjectAttribute] private readonly Entry txtSearchFilter;
		[Builder.ObjectAttribute] private readonly FlowBox fbReportTypes;
		[Builder.ObjectAttribute] private readonly TreeView tvReportCategory;
		
		/// <summary>
		/// ID of the shared connection log report, which HasAccess treats differently from every
		/// other report.
		/// </summary>
		private Guid usageLogReportID;

		public ReportListWindow(ConnectionEngine engine) : this(engine, BuilderHelper.CreateBuilder()) {
		}

		private ReportListWindow(ConnectionEngine engine, Builder builder) : base(engine, builder.GetRawOwnedObject("ReportListWindow")) {
			builder.Autoconnect(this);
			this.Translate();

			// This has to be set before LoadCategories, because HasAccess compares against it.
			usageLogReportID = new SharedConnectionLogReportDescriptor().
				ReportID;

			LoadCategories();
			LoadReports();
			fbReportTypes.FilterFunc = FilterReports;
		}

		#region Properties

		public ReportDescriptor ReportDescriptor {
			get {
				// Returns null for no selection, for more than one selected item, or for a child
				// that is not a ReportTypeItem.
				FlowBoxChild[] selected = fbReportTypes.SelectedChildren;
				if (selected.Length != 1) {
					return null;
				}

				return (selected[0] as ReportTypeItem)?.ReportDescriptor;
			}
		}
		
		#endregion

		private bool IsIncludedCategory(ReportDescriptor report) {
			if (report == null) {
				return false;
			}

			// Reports that need security support are dropped when the data source does not support
			// security, and reports in the None category are always dropped.
			if (!Engine.DataSource.Security.IsSupported && report.IsSecuritySupported) {
				return false;
			}

			if (report.Category == ReportCategory.None) {
				return false;
			}
			
			return true;
		}

		private bool HasAccess(ReportDescriptor report) {
			// Returns false only for the usage-log report, and only when the role has the EditRole
			// right.
			if (report.ReportID == this.usageLogReportID 
			    && Engine.Role.HasAccess(SecurityRoleDataSourceRight.EditRole))
				return false;

			return true;
		}
		
		/// <summary>
		/// Checks run in this order: text, access, category eligibility, then the selected
		/// category. A non-null connection has its name matched instead of the report name, while
		/// FilterReports always passes null. A null name passes the text test, and matching ignores
		/// case, so "log" matches "Usage Log".
		/// </summary>
		private bool IsIncluded(ReportDescriptor report, Connection connection) {
			if (report == null) {
				return false;
			}

			var txt = txtSearchFilter.Text;
			var name = report.Name;

			if (connection != null) {
				name = connection.Name;
			}

			if (!string.IsNullOrEmpty(txt) && name != null && !name.Contains(txt, StringComparison.OrdinalIgnoreCase)) {
				return false;
			}

			if (!HasAccess(report)) {
				return false;
			}
			
			if (!IsIncludedCategory(report)) {
				return false;
			}

			var cat = GetSelectedCategory();
			// The "All" row accepts every report that passed the earlier checks.
			if (cat == ReportCategory.All) {
				return true;
			}

			return cat == report.Category;
		}

		private bool FilterReports(FlowBoxChild child) {
			return IsIncluded((child as ReportTypeItem)?.ReportDescriptor, null);
		}
		
		private void LoadCategories() {
			// If the tree view's model is not a ListStore, no categories are loaded.
			if (!(tvReportCategory.Model is ListStore model)) {
				return;
			}

			model.Clear();
			
			var uniqueCat = new List<ReportCategory>();

			// Each row holds display text and its category value, and "All" always comes first.
			model.AppendValues(UIResources.lblAll, ReportCategory.All);
			
			foreach (var report in ReportManager.Reports) {
				report.CurrentEngine = Engine;

				if (!report.IsVisible()) {
					continue;
				}

				if (!HasAccess(report)) {
					continue;
				}
				
				if (!IsIncludedCategory(report)) {
					continue;
				}
				
				// Each category appears once, in the order of the first eligible report that uses
				// it.
				if (uniqueCat.Contains(report.Category)) {
					continue;
				}

				model.AppendValues(LocalizationManager.GetEnumText(report.Category), report.Category);
				uniqueCat.Add(report.Category);
			}
		}

		private void LoadReports() {
			foreach (var report in ReportManager.Reports) {
				report.CurrentEngine = Engine;

				// Every visible report is added here whatever its access or category, because
				// FilterReports applies those rules when it runs.
				if (report.IsVisible()) {
					this.fbReportTypes.Add(new ReportTypeItem(report));
				}
			}
		}
		
		private ReportCategory GetSelectedCategory() {
			return this.tvReportCategory.GetSelectedValue<ReportCategory>(-1);
		}

		#region Events

		private void OnChildActivated(object sender, ChildActivatedArgs args) {
			// Activating an item acts as Ok only while Ok is enabled, that is, when exactly one
			// item is selected.
			if (this.butOk.Sensitive) {
				this.butOk.Click();
			}
		}

		private void OnSearchChanged(object sender, EventArgs args) {
			this.fbReportTypes.InvalidateFilter();
		}

		private void OnSelectionChanged(object sender, EventArgs args) {
			// A category change both refilters the items and updates Ok, because the filter can
			// hide the selected item.
			this.fbReportTypes.InvalidateFilter();
			this.SetControlStates();
		}

		private void OnOk(object sender, EventArgs args) {
			Respond(ResponseType.Ok);
			Hide();
		}

		private void OnReportTypeChanged(object sender, EventArgs args) {
			this.SetControlStates();
		}

		#endregion
		
		#region Private functions

		private void SetControlStates() {
			butOk.Sensitive = ReportDescriptor != null;
		}

		#endregion
	}
}
