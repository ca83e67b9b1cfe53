/*
 * A macOS view controller for browsing local application log entries: it filters them, shows them
 * in a table, and can export, copy, send or delete them. Search reads the filter checkboxes and
 * fields into a LocalLogFilter and queries LocalLogManager. It copies each result row's ItemArray
 * into Items, then refreshes the table, count label, version popup, control states and full report
 * text. The nested data source and delegate read Items by table row index. Filter settings are
 * stored in OptionManager.Options through Export-bound properties; the date-range setters raise
 * WillChangeValue/DidChangeValue so bound controls update.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources.Filters;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Registers the class with the Objective-C runtime under this name so the nib can create it
	/// and connect its outlets and actions.
	/// </summary>
	[Register("EmbeddedViewLogFileViewController")]
	public class EmbeddedViewLogFileViewController : BaseEmbeddedViewController
    {
		/// <summary>
		/// Date range stored as DateTime and converted to and from NSDate on each access through
		/// StartDateTime and EndDateTime.
		/// </summary>
		private DateTime startDateTime;
		private DateTime endDateTime;
		/// <summary>
		/// Backs the enableDatePickers binding; set it only through EnableDatePickers so key-value
		/// observers are notified.
		/// </summary>
		private bool enableDatePickers;
		private bool useDueDate;
		/// <summary>
		/// Cached after the first read of DateFilters.
		/// </summary>
		private NSArray dateFilters;
        /// <summary>
        /// Each element is one DataTable row's ItemArray, in query order, so list index equals
        /// table row index.
        /// </summary>
        private List<object[]> items;
		private NSIndexSet selectedLogs;

		public EmbeddedViewLogFileViewController(nint handle) : base(handle) { }
        /// <summary>
        /// Loads the "EmbeddedViewLogFileView" nib and sets the title from UIResources.
        /// </summary>
        public EmbeddedViewLogFileViewController() : base("EmbeddedViewLogFileView")
		{
			Text = UIResources.butApplicationLogs;
        }

        public List<object[]> Items { get{ return items; } set{ items = value; }}

		public NSIndexSet SelectedLogs
		{
			get
			{
				return selectedLogs;
			}
			set
			{
				selectedLogs = value;
			}
		}

		/// <summary>
		/// Hides the base View with a typed view; the cast throws if the loaded root view is of
		/// another type.
		/// </summary>
		public new EmbeddedViewLogFileView View
		{
			get { return (EmbeddedViewLogFileView)base.View; }
		}

		/// <summary>
		/// Built lazily from the DateFilter enum; later reads return the same cached array.
		/// </summary>
		[Export("dateFilters")]
		public NSArray DateFilters
		{
			get
			{
				if (dateFilters == null)
				{
					dateFilters = UIHelper.GetEnumValues<DateFilter>();
				}
				return dateFilters;
			}
		}

		/// <summary>
		/// The string passed to WillChangeValue/DidChangeValue must match the Export key, or bound
		/// controls miss the change.
		/// </summary>
		[Export("endDateTime")]
		public NSDate EndDateTime
		{
			get { return endDateTime.ToNSDate(); }
			set
			{
				WillChangeValue("endDateTime");
				endDateTime = value.ToDateTime();
				DidChangeValue("endDateTime");
			}
		}

		[Export("startDateTime")]
		public NSDate StartDateTime
		{
			get { return startDateTime.ToNSDate(); }
			set
			{
				WillChangeValue("startDateTime");
				startDateTime = value.ToDateTime();
				DidChangeValue("startDateTime");
			}
		}

		[Export("enableDatePickers")]
		public bool EnableDatePickers
		{
			get { return enableDatePickers; }
			set
			{
				WillChangeValue("enableDatePickers");
				enableDatePickers = value;
				DidChangeValue("enableDatePickers");
			}
		}

		/// <summary>
		/// Derived on each read from the persisted date filter; it is true only for
		/// DateFilter.Personalized.
		/// </summary>
		[Export("useCustomDate")]
		public bool UseCustomDate
		{
			get { return OptionManager.Options.LocalLogDateFilter == DateFilter.Personalized; }
		}
		
		/// <summary>
		/// Besides notifying observers, the setter recomputes EnableDatePickers, which needs both
		/// this flag and a Personalized filter.
		/// </summary>
		[Export("useDueDate")]
		public bool UseDueDate
		{
			get { return useDueDate; }
			set
			{
				WillChangeValue("useDueDate");
				useDueDate = value;
				DidChangeValue("useDueDate");

				UpdateEnabledDatePickers();
			}
		}

		/// <summary>
		/// The getter returns the cached enum model whose Value equals the persisted filter, or
		/// null if none matches. The setter maps null or an undefined value to DateFilter.None,
		/// then recomputes the date range and picker enabling. For example, choosing Personalized
		/// with UseDueDate true enables the pickers.
		/// </summary>
		[Export("selectedDateFilter")]
		public EnumValueModel SelectedDateFilter
		{
			get { return DateFilters.ToManagedArray<EnumValueModel>().FirstOrDefault(t => t.Value == (int)OptionManager.Options.LocalLogDateFilter); }
			set
			{
				WillChangeValue("selectedDateFilter");

				if (value == null || !Enum.IsDefined(typeof(DateFilter), value.Value))
				{
					OptionManager.Options.LocalLogDateFilter = DateFilter.None;
				}
				else
				{
					OptionManager.Options.LocalLogDateFilter = (DateFilter)value.Value;
				}

				DidChangeValue("selectedDateFilter");

				UpdateDateFilterDate();
				UpdateEnabledDatePickers();
			}
		}

		/// <summary>
		/// The properties from here on pass straight through to persisted options and raise no
		/// change notifications of their own.
		/// </summary>
		[Export("localLogMessage")]
		public string LocalLogMessage
		{
			get { return OptionManager.Options.LocalLogMessage; }
			set { OptionManager.Options.LocalLogMessage = value; }
		}

		[Export("localLogVersion")]
		public string LocalLogVersion
		{
			get { return OptionManager.Options.LocalLogVersion; }
			set { OptionManager.Options.LocalLogVersion = value; }
		}
		
		/// <summary>
		/// Each enabled* flag backs one filter checkbox; Search reads the checkbox states directly
		/// rather than these properties.
		/// </summary>
		[Export("enabledDate")]
		public bool EnabledDate
		{
			get { return OptionManager.Options.LocalLogDateUsed; }
			set { OptionManager.Options.LocalLogDateUsed = value; }
		}

		[Export("enabledMessage")]
		public bool EnabledMessage
		{
			get { return OptionManager.Options.LocalLogMessageUsed; }
			set { OptionManager.Options.LocalLogMessageUsed = value; }
		}		
				
		[Export("enabledVersion")]
		public bool EnabledVersion
		{
			get { return OptionManager.Options.LocalLogVersionUsed; }
			set { OptionManager.Options.LocalLogVersionUsed = value; }
		}	

		[Export("enabledInfo")]
		public bool EnabledInfo
		{
			get { return OptionManager.Options.LocalLogInfoUsed; }
			set { OptionManager.Options.LocalLogInfoUsed = value; }
		}

		[Export("enabledError")]
		public bool EnabledError
		{
			get { return OptionManager.Options.LocalLogErrorUsed; }
			set { OptionManager.Options.LocalLogErrorUsed = value; }
		}

		[Export("enabledErrorSilent")]
		public bool EnabledErrorSilent
		{
			get { return OptionManager.Options.LocalLogErrorSilentUsed; }
			set { OptionManager.Options.LocalLogErrorSilentUsed = value; }
		}

		/// <summary>
		/// The outlets below are connected from the nib and are null until it is loaded.
		/// </summary>
		[Outlet]
		NSButton butCleanUp { get; set; }

		[Outlet]
		NSPopUpButton cbDate { get; set; }

		[Outlet]
		NSPopUpButton cbVersion { get; set; }

		[Outlet]
		NSButton chkDate { get; set; }

		[Outlet]
		NSButton chkError { get; set; }

		[Outlet]
		NSButton chkErrorSilent { get; set; }

		[Outlet]
		NSButton chkInfo { get; set; }

		[Outlet]
		NSButton chkMessage { get; set; }

		[Outlet]
		NSButton chkVersion { get; set; }

		[Outlet]
		NSDatePicker dpMax { get; set; }

		[Outlet]
		NSDatePicker dpMin { get; set; }

		[Outlet]
		NSTableView tvLogs { get; set; }

		[Outlet]
		NSTextView txtLog { get; set; }

		[Outlet]
		NSTextView txtLogAll { get; set; }

		[Outlet]
		NSTextField txtMessage { get; set; }

		[Outlet]
		NSTextField txtNbLogs { get; set; }
		
		/// <summary>
		/// Order matters here. Items must exist before the data source is attached and Search runs,
		/// because GetRowCount reads it. The date range is computed from the saved filter before
		/// Search reads it. Search fills the version popup, and only then can LoadOptions select
		/// the saved version.
		/// </summary>
		public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            Items = new List<object[]>();
            SelectedLogs = new NSIndexSet();

            cbVersion.RemoveAllItems();

			UpdateDateFilterDate();
            cbDate.Activated += (sender, e) => OnDateFilterChanged(sender, e);
            cbVersion.Activated += (sender, e) => OnVersionChanged(sender, e);

            tvLogs.DataSource = new TableViewLogsDataSource(this);
            tvLogs.Delegate = new TableViewLogsDelegate(this);

            Search();

			LoadOptions();
        }

        /// <summary>
        /// Reselects the saved version by title; it does nothing when no version has been saved.
        /// </summary>
        public void LoadOptions()
        {
            if (OptionManager.Options.LocalLogVersion != null)
            {
                cbVersion.SelectItem(OptionManager.Options.LocalLogVersion);
            }
        }

        /// <summary>
        /// Stores the popup's current title, which is null when nothing is selected.
        /// </summary>
        public override void SaveOptions()
        {
            OptionManager.Options.LocalLogVersion = cbVersion.TitleOfSelectedItem;
        }

        /// <summary>
        /// The pickers are enabled only when the date checkbox is on and the popup title equals the
        /// Personalized enum name. Clean-up is enabled whenever LocalLogManager reports a nonzero
        /// log count.
        /// </summary>
        public override void SetControlStates()
        {
            dpMin.Enabled = chkDate.State == NSCellStateValue.On && cbDate.TitleOfSelectedItem == DateFilter.Personalized.ToString();
            dpMax.Enabled = chkDate.State == NSCellStateValue.On && cbDate.TitleOfSelectedItem == DateFilter.Personalized.ToString();

            butCleanUp.Enabled = LocalLogManager.LogsCount != 0;
        }

        private void UpdateEnabledDatePickers()
		{
			EnableDatePickers = UseCustomDate && UseDueDate;
        }

        /// <summary>
        /// Compares the popup index with the enum's integer value, so the popup items must be in
        /// enum value order for this test to hold.
        /// </summary>
        private void OnDateFilterChanged(object sender, EventArgs e)
        {
            if (cbDate.IndexOfSelectedItem == (int)DateFilter.Personalized)
            {
                dpMin.Enabled = true; // enabled only when used
                dpMax.Enabled = true; // enabled only when used
            }
            else
            {
                dpMin.Enabled = false;
                dpMax.Enabled = false;
            }
        }

        /// <summary>
        /// Persists the chosen version immediately, so the next Search filters on it when the
        /// version checkbox is on.
        /// </summary>
        private void OnVersionChanged(object sender, EventArgs e)
        {
            OptionManager.Options.LocalLogVersion = cbVersion.TitleOfSelectedItem;
        }

        /// <summary>
        /// Collects the value at position 0 of each selected row's item array as an id. It opens
        /// DeleteLogViewController on those ids as a sheet, then re-runs Search whatever the sheet
        /// returns. The row index goes through ToString and int.Parse to become an int list index.
        /// </summary>
        [Action("butCleanUp_Click:")]
        private void butCleanUp_Click(Foundation.NSObject sender)
        {          
            List<string> idsToDelete = new List<string>();
            foreach (var nLog in tvLogs.SelectedRows.ToArray())
            {
                nint index = (nint)nLog;
                object[] log = Items[int.Parse(index.ToString())];
                idsToDelete.Add(log[0].ToString());
            }

            var result = DialogHelper.RunSheetForController(new DeleteLogViewController(idsToDelete));
            
			Search();
        }

        /// <summary>
        /// Copies the full report text, not only the filtered rows.
        /// </summary>
        [Action("butCopy_Click:")]
        private void butCopy_Click(NSObject sender)
        {
            bool result = ClipboardManager.Copy(txtLogAll.Value, false);
        }

        /// <summary>
        /// Asks for confirmation first; if the user declines, nothing is deleted. After deleting,
        /// Search runs again so the table and count show the empty state.
        /// </summary>
        [Action("butDeleteAll_Click:")]
        private void butDeleteAll_Click(NSObject sender)
        {
            if (!DialogHelper.ShowQuestion(MsgResources.DoYouReallyWantToDeleteSelectedLogs))
            {
                return;
            }
            LocalLogManager.DeleteAllLogs();
            Search();
        }

        /// <summary>
        /// Rebuilds only the report text; the table and count are left as they are.
        /// </summary>
        [Action("butRefresh_Click:")]
        private void butRefresh_Click(NSObject sender)
        {
            UpdateLogContent();
        }

        /// <summary>
        /// The panel proposes the export name without its extension. The sheet callback writes the
        /// report only on OK, and a write failure is logged with a prompt instead of propagating.
        /// </summary>
        [Action("butSave_Click:")]
        private void butSave_Click(NSObject sender)
        {        
            string filename = string.Empty;
            NSSavePanel savedlg = new NSSavePanel();
            savedlg.NameFieldStringValue = Path.GetFileNameWithoutExtension(ToExportName(Managers.FileManager.LogFileName));
            savedlg.BeginSheet(View.Window, res =>
            {
                if (filename != null && res == (int)NSModalResponse.OK)
                {
                    try
                    {
                        // The written path is the name typed in the panel plus ".txt" inside
                        // the chosen directory.
                        File.WriteAllText(FileUtils.Combine(savedlg.Directory, Path.GetFileNameWithoutExtension(savedlg.NameFieldStringValue) + ".txt"), txtLogAll.Value);
                    }
                    catch (Exception ex)
                    {
                        bool result = LogManager.LogDebug(ex, showPrompt: true);
                    }
                }
            });            
        }

        /// <summary>
        /// Search rebuilds the version popup and drops its selection, so LoadOptions reselects the
        /// saved version and SaveOptions then stores whatever title ended up selected.
        /// </summary>
        [Action("butSearch_Click:")]
        private void butSearch_Click(NSObject sender)
        {
            Search();

            LoadOptions();
            SaveOptions();
        }

        /// <summary>
        /// Sends the full report text; the thank-you message appears only when the send returns
        /// true.
        /// </summary>
        [Action("butSendToSupport_Click:")]
        private void butSendToSupport_Click(NSObject sender)
        {
			bool result = RDMOManager.SendSupportMessage(Properties.MsgResources.ApplicationLogsReport, txtLogAll.Value);
			if (result)
			{
				DialogHelper.ShowMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.YourApplicationLogsReportWasSentToUsThankYou);
			}
		}

        /// <summary>
        /// Reveals the log file in Finder by its path from FileManager.
        /// </summary>
        [Action("butShowInFinder_Click:")]
        private void butShowInFinder_Click(NSObject sender)
        {
            Client.FileHelper.RevealInFinder(Managers.FileManager.LogFileName);
        }

        /// <summary>
        /// Disposes each outlet that is still set and clears the reference, so a second call does
        /// nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (cbDate != null)
            {
                cbDate.Dispose();
                cbDate = null;
            }

            if (cbVersion != null)
            {
                cbVersion.Dispose();
                cbVersion = null;
            }

            if (chkDate != null)
            {
                chkDate.Dispose();
                chkDate = null;
            }

            if (chkError != null)
            {
                chkError.Dispose();
                chkError = null;
            }

            if (chkErrorSilent != null)
            {
                chkErrorSilent.Dispose();
                chkErrorSilent = null;
            }

            if (chkInfo != null)
            {
                chkInfo.Dispose();
                chkInfo = null;
            }

            if (chkMessage != null)
            {
                chkMessage.Dispose();
                chkMessage = null;
            }

            if (chkVersion != null)
            {
                chkVersion.Dispose();
                chkVersion = null;
            }

            if (dpMax != null)
            {
                dpMax.Dispose();
                dpMax = null;
            }

            if (dpMin != null)
            {
                dpMin.Dispose();
                dpMin = null;
            }

            if (tvLogs != null)
            {
                tvLogs.Dispose();
                tvLogs = null;
            }

            if (txtLog != null)
            {
                txtLog.Dispose();
                txtLog = null;
            }

            if (txtMessage != null)
            {
                txtMessage.Dispose();
                txtMessage = null;
            }

            if (txtNbLogs != null)
            {
                txtNbLogs.Dispose();
                txtNbLogs = null;
            }

            if (butCleanUp != null)
            {
                butCleanUp.Dispose();
                butCleanUp = null;
            }

            if (txtLogAll != null)
            {
                txtLogAll.Dispose();
                txtLogAll = null;
            }
        }

        /// <summary>
        /// Asks BusinessHelper for the start and end of the persisted filter; a null bound falls
        /// back to the current local time. Assigning through the properties raises change
        /// notifications for the bound pickers.
        /// </summary>
        private void UpdateDateFilterDate()
        {
            var dateFilter = OptionManager.Options.LocalLogDateFilter;
            StartDateTime = BusinessHelper.GetStartDate(dateFilter).GetValueOrDefault(DateTime.Now.ToLocalTime()).ToNSDate();

            dateFilter = OptionManager.Options.LocalLogDateFilter;
            EndDateTime = BusinessHelper.GetEndDate(dateFilter).GetValueOrDefault(DateTime.Now.ToLocalTime()).ToNSDate();
        }

        #region Search

        /// <summary>
        /// For example, 12 rows produce "12 " followed by the lblLogs resource text.
        /// </summary>
        private void UpdateLogInfo(int rows)
        {
            txtNbLogs.StringValue = rows + " " + UIResources.lblLogs;
        }

        /// <summary>
        /// Replaces Items with the new rows, then ReloadData makes the table ask GetRowCount and
        /// GetViewForItem again. An empty result leaves Items empty.
        /// </summary>
        private void UpdateItems(DataTable dataTable)
        {
            Items.Clear();
            if (dataTable.Rows.Count > 0)
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    Items.Add(dataTable.Rows[i].ItemArray);
                }
            }
            tvLogs.ReloadData();
        }

        /// <summary>
        /// Builds the distinct values at position 2 of each item and sorts them with the default
        /// string comparer. For example, 2.1, 1.0, 2.1 become 1.0, 2.1. Rebuilding the popup clears
        /// its previous selection.
        /// </summary>
        private void UpdateVersion()
        {
            List<string> versions = new List<string>();

            foreach (var log in Items)
            {
                string version = log[2].ToString();
                if (!versions.Contains(version))
                {
                    versions.Add(version);
                }
            }

            versions.Sort();
            cbVersion.RemoveAllItems();
            cbVersion.AddItems(versions.ToArray());
        }

        /// <summary>
        /// Each checked box adds one criterion, and an unchecked box adds nothing to the filter.
        /// Message uses the text field, while version uses the persisted option rather than the
        /// popup's current item. After the query, Items is updated before the count, versions,
        /// control states and report text are refreshed.
        /// </summary>
        private void Search()
        {
            LocalLogFilter filter = new LocalLogFilter();
            if (chkError.State == NSCellStateValue.On)
            {
                filter.Type.Add((int)LocalLogType.Error);
            }

            if (chkErrorSilent.State == NSCellStateValue.On)
            {
                filter.Type.Add((int)LocalLogType.ErrorSilent);
            }

            if (chkInfo.State == NSCellStateValue.On)
            {
                filter.Type.Add((int)LocalLogType.Information);
            }

            if (chkMessage.State == NSCellStateValue.On)
            {
                filter.Message = txtMessage.StringValue;
            }

            if (chkDate.State == NSCellStateValue.On)
            {
				filter.StartDate = StartDateTime.ToDateTime();
				filter.EndDate = EndDateTime.ToDateTime();
            }

            if (chkVersion.State == NSCellStateValue.On)
            {
                filter.Version = OptionManager.Options.LocalLogVersion;
            }

            DataTable logs = LocalLogManager.SelectLog(filter);

            UpdateItems(logs);
            UpdateLogInfo(logs.Rows.Count);
            UpdateVersion();
            SetControlStates();
			UpdateLogContent();
        }

		/// <summary>
		/// The report comes from LocalLogManager.CreateReportText and does not depend on the
		/// current filter. Each line is followed by a newline.
		/// </summary>
		private void UpdateLogContent()
		{
            List<string> report = LocalLogManager.CreateReportText();
			StringBuilder builder = new StringBuilder();

			foreach (string line in report)
			{
				builder.AppendLine(line);
			}

			txtLogAll.Value = builder.ToString();
        }

		/// <summary>
		/// Joins the full path with the file name without its extension, then appends today's date
		/// from FormatManager and the original extension. butSave_Click keeps only the file name
		/// part of this result.
		/// </summary>
		private string ToExportName(string path)
		{			
			return Daldevel.Hub.Interoperability.Common.FileUtils.Combine(System.IO.Path.GetFullPath(path), Daldevel.Hub.Interoperability.Common.FileUtils.GetFileNameWithoutExtension(path)) + FormatManager.FormatDate(DateTime.Today) + Daldevel.Hub.Interoperability.Common.FileUtils.GetExtension(path);
        }

        /// <summary>
        /// Reports Items.Count as the row count, so it is correct only after UpdateItems has run.
        /// </summary>
        public class TableViewLogsDataSource : NSTableViewDataSource
        {
            readonly EmbeddedViewLogFileViewController controller;
           
            public TableViewLogsDataSource(EmbeddedViewLogFileViewController controller)
            {
                this.controller = controller;
            }

            public override nint GetRowCount(NSTableView tableView)
            {
                return controller.Items.Count;
            }
        }

        public class TableViewLogsDelegate : NSTableViewDelegate
        {
            readonly EmbeddedViewLogFileViewController controller;
            /// <summary>
            /// Reuse identifier shared by every text-field cell in the table.
            /// </summary>
            private const string cellIdentifier = "LogCellv2";

            public TableViewLogsDelegate(EmbeddedViewLogFileViewController controller)
            {
                this.controller = controller;
            }

            /// <summary>
            /// Returns null when Items is empty. Otherwise it reuses a cell or creates a
            /// borderless, non-editable one. The column title selects the item position: Date 1,
            /// Message 2, Type 3, Content 4. A column with any other title gets the view with
            /// whatever text it already had.
            /// </summary>
            public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
            {
                NSTextField view = null;
                if (controller.Items.Count > 0)
                {
                    view = (NSTextField)tableView.MakeView(cellIdentifier, this);
                    if (view == null)
                    {
                        view = new NSTextField();
                        view.Identifier = cellIdentifier;
                        view.BackgroundColor = NSColor.Clear;
                        view.Bordered = false;
                        view.Selectable = false;
                        view.Editable = false;
                    }

                    switch (tableColumn.Title)
                    {
                        case "Date":
                            view.StringValue = controller.Items[(int)row][1].ToString();
                            break;
                        case "Message":
                            view.StringValue = controller.Items[(int)row][2].ToString();
                            break;
                        case "Type":
                            // The type is stored as a number; a value outside LocalLogType prints
                            // as that number, because Enum.ToString does so for undefined values.
                            int currentType = int.Parse(controller.Items[(int)row][3].ToString());
                            view.StringValue = ((LocalLogType)currentType).ToString();
                            break;
                        case "Content":
                            view.StringValue = controller.Items[(int)row][4].ToString();
                            break;
                
                    }

                }
                return view;

            }

            /// <summary>
            /// Shows the clicked row's position-4 content in the detail text view as a side effect,
            /// and always allows the selection.
            /// </summary>
            public override bool ShouldSelectRow(NSTableView tableView, nint row)
            {
                var content = controller.Items[(int)row][4].ToString(); ;
                controller.txtLog.Value = content;
                return true;
            }

        }

        #endregion
    }
}
