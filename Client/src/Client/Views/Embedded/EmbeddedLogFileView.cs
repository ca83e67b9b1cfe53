/*
 * Browses and manages the local application log. The constructor loads the builder layout,
 * computes the date range from the saved time frame and runs a first search. It then fills the
 * version list from the rows that search returned, and only after that restores the saved filter
 * options into the controls without searching again. Each search builds a LocalLogFilter from the
 * checked filters and refills the table, the count label, the clean-up button state and the report
 * text. The search button runs the search and then saves the options, so the saved options match
 * what was last searched. Row selection shows the full message, and the report can be saved to a
 * file, copied or sent to support.
 */
namespace Client.Views.Embedded
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Timers;
    using Daldevel.Utils;
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.DataSources.Filters;
    using Daldevel.RemoteDesktopManager.Business.Entities;
    using static Daldevel.RemoteDesktopManager.Kernel;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Windows;
    using Gtk;
    using Helpers;
    using Utils;
    using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

    public class EmbeddedLogFileView : Box
    {
        private const int COMBO_BOX_STRING = 0;
        private const int COMBO_BOX_ENUM = 1;

        /// <summary>
        /// These are the column order of storeLogs: short date, version, translated type, first
        /// message line, and the source DataRow kept for later lookups.
        /// </summary>
        private const int LOGS_TV_DATE = 0;
        private const int LOGS_TV_VERSION = 1;
        private const int LOGS_TV_TYPE = 2;
        private const int LOGS_TV_MESSAGE = 3;
        private const int LOGS_TV_DATA = 4;

        /// <summary>
        /// These are the column order of the DataRow returned by LocalLogManager.SelectLog;
        /// UpdateTableView and OnCleanUp index the same columns by number.
        /// </summary>
        private const int DATA_ID = 0;
        private const int DATA_DATE = 1;
        private const int DATA_VERSION = 2;
        private const int DATA_TYPE = 3;
        private const int DATA_MESSAGE = 4;

        [UI] private readonly Button butDateMin = null;
        [UI] private readonly Button butDateMax = null;
        [UI] private readonly Button butSearch = null;
        [UI] private readonly Button butCleanUp = null;
        [UI] private readonly CheckButton chkDate = null;
        [UI] private readonly CheckButton chkMessage = null;
        [UI] private readonly CheckButton chkInfo = null;
        [UI] private readonly CheckButton chkError = null;
        [UI] private readonly CheckButton chkErrorSilent = null;
        [UI] private readonly CheckButton chkVersion = null;
        [UI] private readonly Calendar calDateSelection = null;
        [UI] private readonly ComboBox cbTimeFrame = null;
        [UI] private readonly Gtk.ListStore storeTimeFrame = null;
        [UI] private readonly ComboBox cbVersion = null;
        [UI] private readonly Gtk.ListStore storeVersion = null;
        [UI] private readonly Entry txtMessage = null;
        [UI] private readonly Grid stackInsertLogs = null;
        [UI] private readonly Grid stackInsertReport = null;
        [UI] private readonly Label lblNbLogs = null;
        [UI] private readonly SizeGroup sgDate = null;
        [UI] private readonly Gtk.Stack stack = null;

        [UI] private readonly TreeView tvLogs = null;
        [UI] private readonly Gtk.ListStore storeLogs = null;

        [UI] private readonly TextView txtviewLog = null;
        [UI] private readonly TextView txtviewRepport = null;

        [UI] private readonly Popover popOverDateSelection = null;

        /// <summary>
        /// These bounds feed the date filter. They come from a time frame preset or from the
        /// calendar popover, and the two buttons show them as labels.
        /// </summary>
        private DateTime endDateTime;
        private DateTime startDateTime;

        public EmbeddedLogFileView() : this(BuilderHelper.CreateBuilder())
        {
        } 

        private EmbeddedLogFileView(Builder builder) : base(builder.GetRawOwnedObject("EmbeddedLogFileView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            BuilderHelper.Translate(stackInsertLogs);
            BuilderHelper.Translate(stackInsertReport);

            // This must run before the first search, because SearchLogs reads the two date fields
            // whenever the date filter is active.
            SetDateFilterValues();

            stack.AddTitled(stackInsertLogs, UIResources.lblLogs, UIResources.lblLogs);
            stack.AddTitled(stackInsertReport, UIResources.gbReport, UIResources.gbReport);

            // Column 3 shows messages, so ending them with an ellipsis keeps long log text from
            // widening the table.
            foreach (var cell in this.tvLogs.Columns[3].Cells)
            {
                if (cell is CellRendererText t)
                    t.Ellipsize = Pango.EllipsizeMode.End;
            }

            // The date, message and version filters are cleared before the first search, so that
            // search is limited only by the type checkboxes; LoadOptions restores the saved states
            // afterwards.
            this.chkDate.Active = false;
            this.chkMessage.Active = false;
            this.chkVersion.Active = false;
            this.butDateMax.Name = UIResources.gbEndDateOnly;
            this.butDateMin.Name = UIResources.gbStartDateOnly;

            SearchLogs();
            // The version list is read from storeLogs, so it must follow SearchLogs; it contains
            // only the versions found in that first result.
            this.UpdateCbVersion();

            LoadOptions();
        }

        void LoadOptions()
        {
            this.chkDate.Active = OptionManager.Options.LocalLogDateUsed;
            this.chkMessage.Active = OptionManager.Options.LocalLogMessageUsed;
            this.txtMessage.Text = OptionManager.Options.LocalLogMessage;
            this.chkVersion.Active = OptionManager.Options.LocalLogVersionUsed;
            this.chkInfo.Active = OptionManager.Options.LocalLogInfoUsed;
            this.chkError.Active = OptionManager.Options.LocalLogErrorUsed;
            this.chkErrorSilent.Active = OptionManager.Options.LocalLogErrorSilentUsed;

            this.storeTimeFrame.Clear();
            // This marks the saved DateFilter as the active combo entry; the store is cleared
            // first so entries are not added twice.
            WidgetUtils.PopulateLocalized<DateFilter>(this.cbTimeFrame, v => v == OptionManager.Options.LocalLogDateFilter);
        }
        void SaveOptions()
        {
            OptionManager.Options.LocalLogDateUsed = this.chkDate.Active;
            OptionManager.Options.LocalLogMessageUsed = this.chkMessage.Active;
            OptionManager.Options.LocalLogMessage = this.txtMessage.Text;
            OptionManager.Options.LocalLogVersionUsed = this.chkVersion.Active;
            OptionManager.Options.LocalLogInfoUsed = this.chkInfo.Active;
            OptionManager.Options.LocalLogErrorUsed = this.chkError.Active;
            OptionManager.Options.LocalLogErrorSilentUsed = this.chkErrorSilent.Active;

            // Version and time frame are saved only when their combos have an active entry;
            // otherwise the stored values are kept. The version is read from column 0 and the
            // DateFilter from column 1.
            if (this.cbVersion.GetActiveIter(out var iter))
            {
                OptionManager.Options.LocalLogVersion = (string)this.storeVersion.GetValue(iter, 0);
            }
            if (this.cbTimeFrame.GetActiveIter(out var freqIter))
            {
                OptionManager.Options.LocalLogDateFilter = (DateFilter)this.storeTimeFrame.GetValue(freqIter, 1);
            }
        }

        void SearchLogs()
        {
            // Each checked type adds its value to the filter, so checking Error and Information
            // asks for both. Message, date and version apply only while their checkboxes are on.
            LocalLogFilter filter = new LocalLogFilter();

            if (this.chkError.Active)
            {
                filter.Type.Add((int)LocalLogType.Error);
            }

            if (this.chkErrorSilent.Active)
            {
                filter.Type.Add((int)LocalLogType.ErrorSilent);
            }

            if (this.chkInfo.Active)
            {
                filter.Type.Add((int)LocalLogType.Information);
            }

            if (this.chkMessage.Active)
            {
                filter.Message = txtMessage.Text;
            }

            if (this.chkDate.Active)
            {
                filter.StartDate = this.startDateTime;
                filter.EndDate = this.endDateTime;
            }

            if (this.chkVersion.Active)
            {
                // With the version filter on but no version selected, no version restriction is
                // added.
                if (cbVersion.GetActiveIter(out TreeIter iter))
                {
                    filter.Version = (string)this.storeVersion.GetValue(iter, 0);
                }
            }

            DataTable retVal = LocalLogManager.SelectLog(filter);
            UpdateTableView(retVal);
            UpdateCount(retVal.Rows.Count);
            SetControlStates();
            GenerateReport();
        }

        private void SetControlStates()
        {
            // This uses the total log count, not the filtered row count, so clean-up stays enabled
            // when the filter shows no rows but logs still exist.
            butCleanUp.Sensitive = LocalLogManager.LogsCount > 0;
        }

        void GenerateReport()
        {
            // The report is built without the filter, so it does not depend on the current search.
            List<string> linesReport = LocalLogManager.CreateReportText();
            StringBuilder sb = new StringBuilder();

            foreach (string line in linesReport)
            {
                sb.AppendLine(line);
            }

            this.txtviewRepport.Buffer.Text = sb.ToString();
        }

        void UpdateCbVersion()
        {
            this.storeVersion.Clear();

            var listVersion = new List<string>();

            // Column 1 holds the version string. Returning false tells the GTK Foreach to keep
            // going, so every row is checked. Contains removes duplicates.
            this.storeLogs.Foreach(delegate(ITreeModel model, TreePath path, TreeIter iter) {

                if (model.GetValue(iter, 1) is string s && !listVersion.Contains(s))
                {
                    listVersion.Add(s);
                }

                return false;
            });

            // The sort compares strings, so "10.2" comes before "9.1".
            listVersion.Sort();

            WidgetUtils.PopulateFromList(this.cbVersion, listVersion, OptionManager.Options.LocalLogVersion);
        }

        void UpdateCount(int count)
        {
            this.lblNbLogs.Text = count + " " + UIResources.lblLogs;
        }

        void UpdateTableView(DataTable table)
        {
            storeLogs.Clear();

            foreach (DataRow row in table.Rows)
            {
                // Column 3 holds the numeric log type and column 1 the timestamp; only the date
                // part is shown.
                LocalLogType type = (LocalLogType)Convert.ToInt32(row.ItemArray[3]);

                DateTime dateTime = (DateTime)row.ItemArray[1];
                // Splitting on each newline character keeps only the text before the first CR or
                // LF, so "Failed\nstack..." shows as "Failed"; OnRowChanged shows the full text.
                String message = row.ItemArray[4].ToString().Split(Environment.NewLine.ToCharArray())[0];

                // The DataRow itself is stored in the last column so that selection and clean-up
                // can reach the id and full message.
                storeLogs.AppendValues(dateTime.ToShortDateString(), row.ItemArray[2],
                    LocalizationManager.TranslateEnum(type), message, row);
            }
        }

        void SetDateFilterValues()
        {
            // When the helper returns no bound for the saved time frame, the current time is used.
            this.startDateTime = BusinessHelper.GetStartDate(OptionManager.Options.LocalLogDateFilter) ?? DateTime.Now.ToLocalTime();
            this.butDateMin.Label = this.startDateTime.ToShortDateString();

            this.endDateTime = BusinessHelper.GetEndDate(OptionManager.Options.LocalLogDateFilter) ?? DateTime.Now.ToLocalTime();
            this.butDateMax.Label = this.endDateTime.ToShortDateString();
        }

        private void OnRowChanged(object sender, EventArgs args)
        {
            var path = this.tvLogs.Selection.GetSelectedRows(out var model);

            if (path == null || path.IsEmpty())
            {
                this.txtviewLog.Buffer.Text = string.Empty;
                return;
            }

            var iter = TreeIter.Zero;

            // The loop ends with iter on the last selected path, so with several rows selected the
            // last one is shown.
            foreach (var item in path)
            {
                model.GetIter(out iter, item);
            }

            var row = (DataRow)model.GetValue(iter, LOGS_TV_DATA);

            this.txtviewLog.Buffer.Text = row.ItemArray[DATA_MESSAGE].ToString();
        }

        private void OnDateChanged(object sender, EventArgs args)
        {
            if (!this.cbTimeFrame.GetActiveIter(out var iter))
            {
                return;
            }

            var val = (DateFilter)this.storeTimeFrame.GetValue(iter, 1);

            // Only the Custom frame lets the user pick dates. Choosing it keeps the current dates,
            // while any other frame recomputes both bounds and disables the buttons.
            butDateMin.Sensitive = butDateMax.Sensitive = val == DateFilter.Custom;

            if (val == DateFilter.Custom)
            {
                return;
            }

            this.startDateTime = BusinessHelper.GetStartDate(val) ?? DateTime.Now.ToLocalTime();
            this.butDateMin.Label = this.startDateTime.ToShortDateString();
            this.endDateTime = BusinessHelper.GetEndDate(val) ?? DateTime.Now.ToLocalTime();
            this.butDateMax.Label = this.endDateTime.ToShortDateString();
        }

        private void OnMessageChecked(object sender, EventArgs args)
        {
            txtMessage.Sensitive = chkMessage.Active;
        }

        private void OnVersionChecked(object sender, EventArgs args)
        {
            cbVersion.Sensitive = chkVersion.Active;
        }

        private void OnStartDate(object sender, EventArgs args)
        {
            // The calendar starts on the current bound, and RelativeTo records which bound
            // OnDaySelected must update.
            calDateSelection.Date = startDateTime;
            popOverDateSelection.RelativeTo = butDateMin;
            popOverDateSelection.Show();
        }

        private void OnEndDate(object sender, EventArgs args)
        {
            calDateSelection.Date = endDateTime;
            popOverDateSelection.RelativeTo = butDateMax;
            popOverDateSelection.Show();
        }

        private void OnDaySelected(object sender, EventArgs args)
        {
            // Any anchor other than the end button updates the start date, so OnStartDate and
            // OnEndDate must set RelativeTo before the popover opens.
            if (popOverDateSelection.RelativeTo == butDateMax)
            {
                endDateTime = calDateSelection.Date;
                butDateMax.Label = endDateTime.ToShortDateString();
            }
            else
            {
                startDateTime = calDateSelection.Date;
                butDateMin.Label = startDateTime.ToShortDateString();
            }

            popOverDateSelection.Hide();
        }

        private void OnCleanUp(object sender, EventArgs args)
        {
            var ids = new List<string>();

            // Ids are taken from column 0 of each selected row's DataRow and passed on as strings.
            foreach (var item in this.tvLogs.Selection.GetSelectedRows(out var model))
            {
                if (model.GetIter(out var iter, item))
                {
                    var row = (DataRow)model.GetValue(iter, 4);

                    ids.Add(Convert.ToInt32(row.ItemArray[0]).ToString());
                }
            }

            var wnd = new DeleteLogWindow(ids);

            // Only a confirmed deletion reruns the search; the window is disposed either way.
            if (wnd.Run() == (int)ResponseType.Ok)
            {
                SearchLogs();
            }

            wnd.Dispose();
        }

        private void OnSearch(object sender, EventArgs args)
        {
            // Searching first means the options are saved only after they have been applied.
            SearchLogs();
            SaveOptions();
        }

        private void OnSendToSupport(object sender, EventArgs args)
        {
            // This sends the text of the generated report.
            bool saved = CloudManager.SendSupportMessage(MsgResources.ApplicationLogsReport, this.txtviewRepport.Buffer.Text, true, null);
            // The thank-you message appears only when the send reports success.
            if (saved)
            {
                UIManager.ShowMessage(MsgResources.YourApplicationLogsReportWasSentToUsThankYou);
            }
        }

        private void OnSave(object sender, EventArgs args)
        {
            // The suggested name puts today's date between the log file's base name and its
            // extension. For a log named "app.log", that gives "app", then the formatted date,
            // then ".log".
            UIManager.ShowSavePanel(FilterConsts.LOG_FILTER, System.IO.Path.GetFileNameWithoutExtension(FileManager.LogFileName) + FormatManager.FormatDate(DateTime.Today, false) + System.IO.Path.GetExtension(FileManager.LogFileName), (selectedFile) =>
            {
                // A null or empty path means no file was chosen, so nothing is written.
                if (string.IsNullOrEmpty(selectedFile))
                {
                    return;
                }

                // RemoveEmptyEntries drops blank lines, so the saved file can differ from the
                // report text shown.
                File.WriteAllLines(selectedFile, this.txtviewRepport.Buffer.Text.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
            });
        }

        private void OnCopy(object sender, EventArgs args)
        {
            // This copies the detail text, which is the selected row's full message, not the
            // report.
            ClipboardManager.SetText(this.txtviewLog.Buffer.Text);
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            // Only the report is rebuilt; the table and count keep their last search results.
            GenerateReport();
        }

        private void OnDeleteAll(object sender, EventArgs args)
        {
            if (!UIService.ShowConfirmationMessage(MsgResources.DoYouReallyWantToDeleteSelectedLogs))
            {
                return;
            }

            LocalLogManager.DeleteAllLogs();
            // The search runs again so the table, count and clean-up button reflect the now empty
            // log.
            SearchLogs();
        }

        private void OnShowInFolder(object sender, EventArgs args)
        {
            // xdg-open receives the log file's directory; if that directory is null, an empty
            // argument is passed.
            Process xdgOpen = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    FileName = "xdg-open",
                    ArgumentList = { System.IO.Path.GetDirectoryName(FileManager.LogFileName) ??
                                string.Empty }
                }
            };

            // Exited is raised only when EnableRaisingEvents is true, and the handler disposes the
            // process once it ends.
            xdgOpen.EnableRaisingEvents = true;
            xdgOpen.Exited += (s, e) => xdgOpen.Dispose();
            xdgOpen.Start();
        }

        private void UpdateDateSensitivity(Widget widget)
        {
            // The widget is enabled only while the date filter is checked.
            widget.Sensitive = chkDate.Active;
        }
    }
}
