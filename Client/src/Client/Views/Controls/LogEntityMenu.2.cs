/*
 * Shows a context menu for one connection log entry and acts on that entry or on the whole log
 * list. The menu widget and its item signals come from a builder definition, and Autoconnect ties
 * those signals to the handlers here. Entry items either pass the stored entity to LogActions or
 * select its connection in the main window. Refresh lets the owner reload the list after a change.
 * The three export items open a save panel and, once a path comes back, read every top-level row
 * of the shared tree view's model and write it as CSV, HTML or XML, showing any write error as a
 * message.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Helpers;
using Gtk;
using Daldevel.Utils;
using System.IO;

namespace Client.Views.Controls
{
    public class LogEntityMenu : Menu
    {

        /// <summary>
        /// The entry the menu was opened for. Handlers only read it, and OnFocusSession checks it
        /// for null before use.
        /// </summary>
        private readonly ConnectionLogEntity logEntity;
        /// <summary>
        /// The log list whose model the exports read. Rows are read when the save callback runs, so
        /// an export holds the list as it is at that moment.
        /// </summary>
        private readonly TreeView treeViewLogs;

        /// <summary>
        /// Creates a fresh builder for each menu, so each instance gets its own widget tree from
        /// the definition.
        /// </summary>
        public LogEntityMenu(ConnectionLogEntity entity, TreeView treeView) : this(entity, BuilderHelper.CreateBuilder(), treeView)
        {
        }

        /// <summary>
        /// The base Menu wraps the raw object named after this class in the builder, so the
        /// definition must contain an object with that id.
        /// </summary>
        private LogEntityMenu(ConnectionLogEntity entity, Builder builder, TreeView treeView) : base(builder.GetRawOwnedObject(nameof(LogEntityMenu)))
        {
            // Autoconnect must run before the menu is used. It binds the builder's declared signal
            // handlers to the On... methods below by name, and nothing else in this class calls
            // those methods.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.logEntity = entity;
            this.treeViewLogs = treeView;
        }

        /// <summary>
        /// Callback the owner sets to reload the log list. The getter is private, so only this menu
        /// invokes it, and every call uses ?. so an unset callback makes refresh do nothing.
        /// </summary>
        public Action Refresh { private get; set; }

        private void OnFocusSession(object sender, EventArgs args)
        {
            // A null entry leaves the current selection unchanged.
            if (this.logEntity == null)
            {
                return;
            }

            // The lookup takes the ID as a string, so ConnectionID is converted with ToString
            // before FindConnection, and the result goes straight to SelectConnection.
            UIManager.FrmMain.SelectConnection(EngineCurrencyManager.CurrentUIEngine.FindConnection(this.logEntity.ConnectionID.ToString()));
        }

        private void OnViewDetails(object sender, EventArgs args)
        {
            LogActions.ViewLogEntry(this.logEntity);
        }

        private void OnViewOnOpenComment(object sender, EventArgs args)
        {
            LogActions.ViewLogOpenPrompt(this.logEntity);
        }

        private void OnViewOnCloseComment(object sender, EventArgs args)
        {
            LogActions.ViewLogClosePrompt(this.logEntity);
        }

        private void OnEditNotes(object sender, EventArgs args)
        {
            LogActions.EditLogEntryComment(this.logEntity);
        }

        private void OnFlagAsClosed(object sender, EventArgs args)
        {
            LogActions.FlagAsClosed(this.logEntity);
            // Flagging changes the entry's state, so the list is reloaded afterwards; the other
            // entry actions here do not trigger a refresh.
            this.Refresh?.Invoke();
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            Refresh?.Invoke();
        }

        private void OnExportCsv(object sender, EventArgs args)
        {
            var fileTitle = string.Empty.ToNotNullOrEmpty(".csv");

            // Everything after this point runs inside the panel's callback, which receives the
            // chosen path.
            UIManager.ShowSavePanel(FilterConsts.CSV_FILTER, fileTitle, (string filePath) =>
            {
                // A null or empty path means no file was chosen, so nothing is built or written.
                if (string.IsNullOrEmpty(filePath))
                {
                    return;
                }

                var builder = new StringBuilder();

                // Header cells, in the same order as the row cells built below; changing one list
                // without the other misaligns the columns.
                var stringResult = Csv.WriteCsvItems(new List<string>
                    {
                        UIResources.lblMessage,
                        UIResources.gbLogDate,
                        UIResources.gbEndDate,
                        UIResources.lblRecording,
                        UIResources.lblOnOpenComment,
                        UIResources.lblActiveTime,
                        UIResources.lblDuration,
                        UIResources.lblOnCloseComment,
                        UIResources.gbDatabaseUsername,
                        UIResources.lblUserName,
                        UIResources.lblHost,
                        UIResources.lblConnectionType
                    });

                builder.AppendLine(stringResult);

                int i = 0;
                // IterNthChild fills iter with the i-th top-level row and returns false past the
                // last one, so i++ walks rows 0, 1, 2 until the model runs out. An empty model
                // yields a header-only file.
                while (treeViewLogs.Model.IterNthChild(out var iter, i++))
                {
                    // Model column 1 is written fifth, under the open-comment header, so each
                    // row's cells come from columns 0, 2, 3, 4, 1, then 5 to 11. Null cells become
                    // empty strings.
                    var row = Csv.WriteCsvItems(new List<string>
                    {
                        treeViewLogs.Model.GetValue(iter, 0)?.ToString() ?? string.Empty,
                        treeViewLogs.Model.GetValue(iter, 2)?.ToString() ?? string.Empty,
                        treeViewLogs.Model.GetValue(iter, 3)?.ToString() ?? string.Empty,
                        treeViewLogs.Model.GetValue(iter, 4)?.ToString() ?? string.Empty,
                        treeViewLogs.Model.GetValue(iter, 1)?.ToString() ?? string.Empty,
                        treeViewLogs.Model.GetValue(iter, 5)?.ToString() ?? string.Empty,
                        treeViewLogs.Model.GetValue(iter, 6)?.ToString() ?? string.Empty,
                        treeViewLogs.Model.GetValue(iter, 7)?.ToString() ?? string.Empty,
                        treeViewLogs.Model.GetValue(iter, 8)?.ToString() ?? string.Empty,
                        treeViewLogs.Model.GetValue(iter, 9)?.ToString() ?? string.Empty,
                        treeViewLogs.Model.GetValue(iter, 10)?.ToString() ?? string.Empty,
                        treeViewLogs.Model.GetValue(iter, 11)?.ToString() ?? string.Empty,
                    });

                    builder.AppendLine(row);
                }

                // Only the file write is guarded: its exception message is shown to the user and
                // the export ends there.
                try
                {
                    File.WriteAllText(filePath, builder.ToString());
                }
                catch (Exception exception)
                {
                    UIManager.ShowErrorMessage(exception.Message);
                }
            });
        }

        private void OnExportHtml(object sender, EventArgs args)
        {
            var fileTitle = string.Empty.ToNotNullOrEmpty(".html");

            UIManager.ShowSavePanel(FilterConsts.HTML_FILTER, fileTitle, (string filePath) =>
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    return;
                }

                // The page title is the file name after the last '/' and before its first dot; for
                // example, /tmp/session.log.html gives session.
                var name = filePath.Split('/').Last().Split('.').First();
                var stringRows = new List<string>();
                // Holds one string array per top-level row. Rows are collected first because
                // GetRowTable takes all rows together with the headers.
                var tableRows = new List<string[]>();

                var htmlBuilder = new StringBuilder();
                var resultBuilder = new StringBuilder();

                htmlBuilder.AppendLine("<!doctype html>");
                htmlBuilder.AppendLine("<html>");
                htmlBuilder.AppendLine("<head>");
                htmlBuilder.AppendFormat("<title>{0}</title>", name);
                htmlBuilder.AppendLine("<meta charset=\"UTF-8\">");

                // The CSS comes from an embedded resource and is run through PrepareCssText before
                // being placed inside head.
                string css = ReportDescriptor.GetCssText("Daldevel.RemoteDesktopManager.Resources.CSS.ExportHtmlStyle.css", new Guid("{66079BB7-D174-4E0A-895B-CC9025F52975}"), true);
                css = ManifestManager.PrepareCssText(css);

                htmlBuilder.Append(css);

                htmlBuilder.AppendLine("</head>");

                resultBuilder.AppendLine("<div class=\"dashboard-header\">");
                // Page header with the raw SVG report icon, the file-derived name as title and a
                // fixed Export subtitle.
                resultBuilder.AppendFormat(@"  <div class=""image-container"">
                            {0}
	                        </div>
	                        <span class=""dashboard-header_title"">
		                        <span class=""title-style"">{1}</span>
		                        <small>{2}</small>
	                        </span>", ImageResources.GetSvgRaw(SvgNames.Report), name, "Export");

                resultBuilder.AppendLine(@"
                        </div>");

                // The table sits between WriteItemContentStart and WriteItemContentEnd, so those
                // two calls must stay paired around GetRowTable.
                HtmlExportService.WriteItemContentStart("DataEntry", resultBuilder);

                int i = 0;
                // Uses the same row walk and the same column order (0, 2, 3, 4, 1, 5 to 11) as the
                // CSV export.
                while (treeViewLogs.Model.IterNthChild(out var iter, i++))
                {
                    stringRows.Add(treeViewLogs.Model.GetValue(iter, 0)?.ToString() ?? string.Empty);
                    stringRows.Add(treeViewLogs.Model.GetValue(iter, 2)?.ToString() ?? string.Empty);
                    stringRows.Add(treeViewLogs.Model.GetValue(iter, 3)?.ToString() ?? string.Empty);
                    stringRows.Add(treeViewLogs.Model.GetValue(iter, 4)?.ToString() ?? string.Empty);
                    stringRows.Add(treeViewLogs.Model.GetValue(iter, 1)?.ToString() ?? string.Empty);
                    stringRows.Add(treeViewLogs.Model.GetValue(iter, 5)?.ToString() ?? string.Empty);
                    stringRows.Add(treeViewLogs.Model.GetValue(iter, 6)?.ToString() ?? string.Empty);
                    stringRows.Add(treeViewLogs.Model.GetValue(iter, 7)?.ToString() ?? string.Empty);
                    stringRows.Add(treeViewLogs.Model.GetValue(iter, 8)?.ToString() ?? string.Empty);
                    stringRows.Add(treeViewLogs.Model.GetValue(iter, 9)?.ToString() ?? string.Empty);
                    stringRows.Add(treeViewLogs.Model.GetValue(iter, 10)?.ToString() ?? string.Empty);
                    stringRows.Add(treeViewLogs.Model.GetValue(iter, 11)?.ToString() ?? string.Empty);
                    // ToArray copies the current cells before Clear empties the shared buffer for
                    // the next row.
                    tableRows.Add(stringRows.ToArray());
                    stringRows.Clear();
                }

                // These headers must stay in the same order as the cells added for each row above.
                resultBuilder.Append(HtmlExportService.GetRowTable(
                    new string[]
                    {
                        UIResources.lblMessage,
                        UIResources.gbLogDate,
                        UIResources.gbEndDate,
                        UIResources.lblRecording,
                        UIResources.lblOnOpenComment,
                        UIResources.lblActiveTime,
                        UIResources.lblDuration,
                        UIResources.lblOnCloseComment,
                        UIResources.gbDatabaseUsername,
                        UIResources.lblUserName,
                        UIResources.lblHost,
                        UIResources.lblConnectionType,
                    },
                    tableRows.ToArray()));

                HtmlExportService.WriteItemContentEnd(resultBuilder);

                htmlBuilder.Append(resultBuilder);

                htmlBuilder.AppendLine("</html>");

                try
                {
                    File.WriteAllText(filePath, htmlBuilder.ToString());
                }
                catch (Exception exception)
                {
                    UIManager.ShowErrorMessage(exception.Message);
                }
            });
        }

        private void OnExportXml(object sender, EventArgs args)
        {
            var fileTitle = string.Empty.ToNotNullOrEmpty(".xml");

            UIManager.ShowSavePanel(FilterConsts.XML_FILTER, fileTitle, (string filePath) =>
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    return;
                }

                var builder = new StringBuilder();

                builder.AppendLine("<?xml version='1.0' standalone='yes'?>");
                // Root element; each top-level row becomes one Table1 element beneath it.
                builder.AppendLine("<Data_x0020_Export>");

                int i = 0;
                while (treeViewLogs.Model.IterNthChild(out var iter, i++))
                {
                    builder.AppendLine("<Table1>");
                    // GetXmlNode receives the column's UIResources label and the cell text, using
                    // the same column order as the CSV and HTML exports.
                    builder.AppendLine(ImportExportManager.GetXmlNode(UIResources.lblMessage, treeViewLogs.Model.GetValue(iter, 0)?.ToString() ?? string.Empty));
                    builder.AppendLine(ImportExportManager.GetXmlNode(UIResources.gbLogDate, treeViewLogs.Model.GetValue(iter, 2)?.ToString() ?? string.Empty));
                    builder.AppendLine(ImportExportManager.GetXmlNode(UIResources.gbEndDate, treeViewLogs.Model.GetValue(iter, 3)?.ToString() ?? string.Empty));
                    builder.AppendLine(ImportExportManager.GetXmlNode(UIResources.lblRecording, treeViewLogs.Model.GetValue(iter, 4)?.ToString() ?? string.Empty));
                    builder.AppendLine(ImportExportManager.GetXmlNode(UIResources.lblOnOpenComment, treeViewLogs.Model.GetValue(iter, 1)?.ToString() ?? string.Empty));
                    builder.AppendLine(ImportExportManager.GetXmlNode(UIResources.lblActiveTime, treeViewLogs.Model.GetValue(iter, 5)?.ToString() ?? string.Empty));
                    builder.AppendLine(ImportExportManager.GetXmlNode(UIResources.lblDuration, treeViewLogs.Model.GetValue(iter, 6)?.ToString() ?? string.Empty));
                    builder.AppendLine(ImportExportManager.GetXmlNode(UIResources.lblOnCloseComment, treeViewLogs.Model.GetValue(iter, 7)?.ToString() ?? string.Empty));
                    builder.AppendLine(ImportExportManager.GetXmlNode(UIResources.gbDatabaseUsername, treeViewLogs.Model.GetValue(iter, 8)?.ToString() ?? string.Empty));
                    builder.AppendLine(ImportExportManager.GetXmlNode(UIResources.lblUserName, treeViewLogs.Model.GetValue(iter, 9)?.ToString() ?? string.Empty));
                    builder.AppendLine(ImportExportManager.GetXmlNode(UIResources.lblHost, treeViewLogs.Model.GetValue(iter, 10)?.ToString() ?? string.Empty));
                    builder.AppendLine(ImportExportManager.GetXmlNode(UIResources.lblConnectionType, treeViewLogs.Model.GetValue(iter, 11)?.ToString() ?? string.Empty));
                    builder.AppendLine("</Table1>");
                }

                builder.AppendLine("</Data_x0020_Export>");

                try
                {
                    File.WriteAllText(filePath, builder.ToString());
                }
                catch (Exception exception)
                {
                    UIManager.ShowErrorMessage(exception.Message);
                }
            });
        }
    }
}
