/*
 * Context menu for one connection log entry in a log list, built from a builder definition and
 * bound to a ConnectionEngine. Its handlers do one of three things: pass the engine and the entry
 * to LogActions, select the entry's connection in the main window, or run the Refresh callback
 * that the owner supplies. The three export handlers ignore the entry. They walk every top-level
 * row of the tree view given at construction and write the same twelve columns as CSV, HTML or XML
 * to a path picked in a save panel. Changing which model column feeds which field means editing
 * all three exporters alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using IO = System.IO;
using Action = System.Action;

namespace Client.Views.Controls
{
    /// <summary>
    /// Implements IEngine so the engine can be replaced through LoadEngine or reset through
    /// ClearEngine after construction. The handlers read the Engine property when they are clicked,
    /// so a swap affects every later action.
    /// </summary>
    public class LogEntityMenu : Gtk.Menu, IEngine
    {
        /// <summary>
        /// Entry that the per-entry actions act on. It may be null, which OnFocusSession checks
        /// for; the exports never read it.
        /// </summary>
        private readonly ConnectionLogEntity logEntity;
        /// <summary>
        /// Tree view whose model rows the exports read, by column index from 0 to 11.
        /// </summary>
        private readonly TreeView treeViewLogs;

        /// <summary>
        /// Loads the menu layout from the builder resource at SourceFileCodeHelper.Path and hands
        /// it to the private constructor.
        /// </summary>
        public LogEntityMenu(ConnectionEngine engine, ConnectionLogEntity entity, TreeView treeView)
            : this(engine, entity, BuilderHelper.CreateBuilder(SourceFileCodeHelper.Path), treeView)
        {
        }

        /// <summary>
        /// The base widget is the builder object named LogEntityMenu. Autoconnect binds the handler
        /// methods below to the menu's signals, and translation runs on the connected widget after
        /// that. The engine, entry and tree view are stored last, so they are not yet set while
        /// those two calls run.
        /// </summary>
        private LogEntityMenu(ConnectionEngine engine, ConnectionLogEntity entity, Builder builder, TreeView treeView) : base(builder.GetRawOwnedObject(nameof(LogEntityMenu)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            LoadEngine(engine);
            this.logEntity = entity;
            this.treeViewLogs = treeView;
        }

        public ConnectionEngine Engine { get; private set; }
        
        /// <summary>
        /// Callback the owner sets to reload the list. It may stay null, because both callers
        /// invoke it with ?. and then nothing happens.
        /// </summary>
        public Action Refresh { private get; set; }

        /// <summary>
        /// Resets to ConnectionEngine.Dummy rather than null, so the handlers still find an engine
        /// object.
        /// </summary>
        public void ClearEngine(bool doOnEngineChanged = true)
        {
            Engine = ConnectionEngine.Dummy;
        }

        public void LoadEngine(ConnectionEngine engine)
        {
            Engine = engine;
        }

        /// <summary>
        /// Returns early when there is no entry. Otherwise it looks up the connection by the
        /// entry's ConnectionID in string form, and the main window, taken as IConnectionSource,
        /// selects it.
        /// </summary>
        private void OnFocusSession(object sender, EventArgs args)
        {
            if (logEntity == null)
                return;

            ((IConnectionSource)UIManager.FrmMain).SelectConnection(Engine.FindConnection(logEntity.ConnectionID.ToString()));
        }

        private void OnViewDetails(object sender, EventArgs args)
        {
            LogActions.ViewLogEntry(Engine, logEntity);
        }

        private void OnViewOnOpenComment(object sender, EventArgs args)
        {
            LogActions.ViewLogOpenPrompt(Engine, logEntity);
        }

        private void OnViewOnCloseComment(object sender, EventArgs args)
        {
            LogActions.ViewLogClosePrompt(Engine, logEntity);
        }

        private void OnEditNotes(object sender, EventArgs args)
        {
            LogActions.EditLogEntryComment(Engine, logEntity);
        }

        private void OnFlagAsClosed(object sender, EventArgs args)
        {
            LogActions.FlagAsClosed(Engine, logEntity);
            // Refresh runs after FlagAsClosed returns, so the list shows the entry's new state.
            Refresh?.Invoke();
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            Refresh?.Invoke();
        }

        /// <summary>
        /// CSV export builds the whole file in memory and then writes it once, so nothing reaches
        /// disk if building fails partway.
        /// </summary>
        private void OnExportCsv(object sender, EventArgs args)
        {
            var filePath = StringUtils.ToNotNullOrEmpty(string.Empty, ".csv");

            // The work happens in the save panel callback. A null or empty path writes nothing.
            UIManager.ShowSavePanel(FilterConsts.CSV_FILTER, filePath, (exportPath) =>
            {
                if (string.IsNullOrEmpty(exportPath))
                {
                    return;
                }

                var csvText = new StringBuilder();

                // The header order sets the field order for every row below, so each row array
                // must list model columns in this same order.
                var headers = Csv.WriteCsvItems(new[] {
                Daldevel.RemoteDesktopManager.Properties.UIResources.lblMessage,
                Daldevel.RemoteDesktopManager.Properties.UIResources.gbLogDate,
                Daldevel.RemoteDesktopManager.Properties.UIResources.gbEndDate,
                Daldevel.RemoteDesktopManager.Properties.UIResources.lblRecording,
                Daldevel.RemoteDesktopManager.Properties.UIResources.lblOnOpenComment,
                Daldevel.RemoteDesktopManager.Properties.UIResources.lblActiveTime,
                Daldevel.RemoteDesktopManager.Properties.UIResources.lblDuration,
                Daldevel.RemoteDesktopManager.Properties.UIResources.lblOnCloseComment,
                Daldevel.RemoteDesktopManager.Properties.UIResources.gbDatabaseUsername,
                Daldevel.RemoteDesktopManager.Properties.UIResources.lblUserName,
                Daldevel.RemoteDesktopManager.Properties.UIResources.lblHost,
                Daldevel.RemoteDesktopManager.Properties.UIResources.lblConnectionType });

                csvText.AppendLine(headers);

                // IterNthChild with no parent walks top-level rows and returns false once i passes
                // the last row, which ends the loop. An empty model gives a file with only the
                // header line, and child rows are not visited.
                for (int i = 0; treeViewLogs.Model.IterNthChild(out TreeIter iter, i); i++)
                {
                    // Model column 1 comes fifth, under the on-open comment header, after columns
                    // 0, 2, 3 and 4; columns 5 to 11 follow in order. A null cell becomes an empty
                    // field.
                    var data = Csv.WriteCsvItems(new[] {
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
                    treeViewLogs.Model.GetValue(iter, 11)?.ToString() ?? string.Empty });

                    csvText.AppendLine(data);
                }

                try
                {
                    // WriteAllText replaces any existing file at the path. An I/O exception is
                    // shown to the user as a message and does not escape the callback.
                    IO.File.WriteAllText(exportPath, csvText.ToString());
                }
                catch (Exception e)
                {
                    UIManager.ShowErrorMessage(e.Message);
                }
            });
        }

        /// <summary>
        /// HTML export writes the head (title, charset and stylesheet) into builder, and the header
        /// banner and data table into bodyBuilder. bodyBuilder is then appended to builder before
        /// the closing html tag.
        /// </summary>
        private void OnExportHtml(object sender, EventArgs args)
        {
            var filePath = StringUtils.ToNotNullOrEmpty(string.Empty, ".html");
            
            UIManager.ShowSavePanel(FilterConsts.HTML_FILTER, filePath, (exportPath) =>
            {
                if (string.IsNullOrEmpty(exportPath))
                {
                    return;
                }

                // The report name is the text after the last slash and before the first dot. For
                // example, a/b/logs.v2.html gives logs, and a path with no slash is cut only at
                // its first dot.
                var reportName = exportPath.Split('/').Last().Split('.').First();
                // rowData is reused for each row. ToArray copies it into arrayData before Clear,
                // so each row keeps its own array.
                var rowData = new List<string>();
                var arrayData = new List<string[]>();

                var builder = new StringBuilder();
                var bodyBuilder = new StringBuilder();

                builder.AppendLine("<!doctype html>");
                builder.AppendLine("<html>");
                builder.AppendLine("<head>");
                builder.AppendFormat("<title>{0}</title>", reportName);
                builder.AppendLine("<meta charset=\"UTF-8\">");
                // The stylesheet text comes from ReportDescriptor for the named embedded CSS
                // resource and passes through PrepareCssText before it goes into the head.
                var cssText = ManifestManager.PrepareCssText(ReportDescriptor.GetCssText(Engine, "Daldevel.RemoteDesktopManager.Resources.CSS.ExportHtmlStyle.css", new Guid("{66079BB7-D174-4E0A-895B-CC9025F52975}"), true));
                builder.Append(cssText);
                builder.AppendLine("</head>");


                bodyBuilder.AppendLine("<div class=\"dashboard-header\">");
                // Placeholders 0 to 2 take the report SVG markup, the report name and the fixed
                // subtitle Export.
                bodyBuilder.AppendFormat(@"  <div class=""image-container"">
                            {0}
	                        </div>
	                        <span class=""dashboard-header_title"">
		                        <span class=""title-style"">{1}</span>
		                        <small>{2}</small>
	                        </span>",
                ImageResources.GetSvgRaw(SvgNames.Report, ImagePaletteType.Viewer3),
                reportName,
                "Export");
                bodyBuilder.AppendLine(@"
                        </div>");


                // WriteItemContentStart and WriteItemContentEnd bracket the table in bodyBuilder,
                // so the row table has to be appended between them.
                Kernel.HtmlExportService.WriteItemContentStart("DataEntry", bodyBuilder);
                for (int i = 0; treeViewLogs.Model.IterNthChild(out TreeIter iter, i); i++)
                {
                    // Same column order as the CSV export, so model column 1 is the fifth value.
                    rowData.Add(treeViewLogs.Model.GetValue(iter, 0)?.ToString() ?? string.Empty);
                    rowData.Add(treeViewLogs.Model.GetValue(iter, 2)?.ToString() ?? string.Empty);
                    rowData.Add(treeViewLogs.Model.GetValue(iter, 3)?.ToString() ?? string.Empty);
                    rowData.Add(treeViewLogs.Model.GetValue(iter, 4)?.ToString() ?? string.Empty);
                    rowData.Add(treeViewLogs.Model.GetValue(iter, 1)?.ToString() ?? string.Empty);
                    rowData.Add(treeViewLogs.Model.GetValue(iter, 5)?.ToString() ?? string.Empty);
                    rowData.Add(treeViewLogs.Model.GetValue(iter, 6)?.ToString() ?? string.Empty);
                    rowData.Add(treeViewLogs.Model.GetValue(iter, 7)?.ToString() ?? string.Empty);
                    rowData.Add(treeViewLogs.Model.GetValue(iter, 8)?.ToString() ?? string.Empty);
                    rowData.Add(treeViewLogs.Model.GetValue(iter, 9)?.ToString() ?? string.Empty);
                    rowData.Add(treeViewLogs.Model.GetValue(iter, 10)?.ToString() ?? string.Empty);
                    rowData.Add(treeViewLogs.Model.GetValue(iter, 11)?.ToString() ?? string.Empty);
                    arrayData.Add(rowData.ToArray());
                    rowData.Clear();
                }

                // GetRowTable takes the header array and one string array per row. Each row's
                // values line up with the headers by position.
                bodyBuilder.Append(Kernel.HtmlExportService.GetRowTable(new[]
                {
                Daldevel.RemoteDesktopManager.Properties.UIResources.lblMessage,
                Daldevel.RemoteDesktopManager.Properties.UIResources.gbLogDate,
                Daldevel.RemoteDesktopManager.Properties.UIResources.gbEndDate,
                Daldevel.RemoteDesktopManager.Properties.UIResources.lblRecording,
                Daldevel.RemoteDesktopManager.Properties.UIResources.lblOnOpenComment,
                Daldevel.RemoteDesktopManager.Properties.UIResources.lblActiveTime,
                Daldevel.RemoteDesktopManager.Properties.UIResources.lblDuration,
                Daldevel.RemoteDesktopManager.Properties.UIResources.lblOnCloseComment,
                Daldevel.RemoteDesktopManager.Properties.UIResources.gbDatabaseUsername,
                Daldevel.RemoteDesktopManager.Properties.UIResources.lblUserName,
                Daldevel.RemoteDesktopManager.Properties.UIResources.lblHost,
                Daldevel.RemoteDesktopManager.Properties.UIResources.lblConnectionType
            }, arrayData.ToArray()));

                Kernel.HtmlExportService.WriteItemContentEnd(bodyBuilder);

                builder.Append(bodyBuilder);
                builder.AppendLine("</html>");

                try
                {
                    IO.File.WriteAllText(exportPath, builder.ToString());
                }
                catch (Exception e)
                {
                    UIManager.ShowErrorMessage(e.Message);
                }
            });
        }

        /// <summary>
        /// XML export puts one Table1 element per top-level row inside a single root element. Each
        /// Table1 holds one node per field, built by GetXmlNode from the header text and the cell
        /// value.
        /// </summary>
        private void OnExportXml(object sender, EventArgs args)
        {
            var filePath = StringUtils.ToNotNullOrEmpty(string.Empty, ".xml");

            UIManager.ShowSavePanel(FilterConsts.XML_FILTER, filePath, (exportPath) =>
            {
                if (string.IsNullOrEmpty(exportPath))
                {
                    return;
                }

                var builder = new StringBuilder();
                builder.AppendLine("<?xml version='1.0' standalone='yes'?>");
                builder.AppendLine("<Data_x0020_Export>");
                for (int i = 0; treeViewLogs.Model.IterNthChild(out TreeIter iter, i); i++)
                {
                    // Fields are written in the same order, and from the same model columns, as
                    // the CSV and HTML exports.
                    builder.AppendLine("<Table1>");
                    builder.AppendLine(ImportExportManager.GetXmlNode(Daldevel.RemoteDesktopManager.Properties.UIResources.lblMessage, treeViewLogs.Model.GetValue(iter, 0)?.ToString() ?? string.Empty));
                    builder.AppendLine(ImportExportManager.GetXmlNode(Daldevel.RemoteDesktopManager.Properties.UIResources.gbLogDate, treeViewLogs.Model.GetValue(iter, 2)?.ToString() ?? string.Empty));
                    builder.AppendLine(ImportExportManager.GetXmlNode(Daldevel.RemoteDesktopManager.Properties.UIResources.gbEndDate, treeViewLogs.Model.GetValue(iter, 3)?.ToString() ?? string.Empty));
                    builder.AppendLine(ImportExportManager.GetXmlNode(Daldevel.RemoteDesktopManager.Properties.UIResources.lblRecording, treeViewLogs.Model.GetValue(iter, 4)?.ToString() ?? string.Empty));
                    builder.AppendLine(ImportExportManager.GetXmlNode(Daldevel.RemoteDesktopManager.Properties.UIResources.lblOnOpenComment, treeViewLogs.Model.GetValue(iter, 1)?.ToString() ?? string.Empty));
                    builder.AppendLine(ImportExportManager.GetXmlNode(Daldevel.RemoteDesktopManager.Properties.UIResources.lblActiveTime, treeViewLogs.Model.GetValue(iter, 5)?.ToString() ?? string.Empty));
                    builder.AppendLine(ImportExportManager.GetXmlNode(Daldevel.RemoteDesktopManager.Properties.UIResources.lblDuration, treeViewLogs.Model.GetValue(iter, 6)?.ToString() ?? string.Empty));
                    builder.AppendLine(ImportExportManager.GetXmlNode(Daldevel.RemoteDesktopManager.Properties.UIResources.lblOnCloseComment, treeViewLogs.Model.GetValue(iter, 7)?.ToString() ?? string.Empty));
                    builder.AppendLine(ImportExportManager.GetXmlNode(Daldevel.RemoteDesktopManager.Properties.UIResources.gbDatabaseUsername, treeViewLogs.Model.GetValue(iter, 8)?.ToString() ?? string.Empty));
                    builder.AppendLine(ImportExportManager.GetXmlNode(Daldevel.RemoteDesktopManager.Properties.UIResources.lblUserName, treeViewLogs.Model.GetValue(iter, 9)?.ToString() ?? string.Empty));
                    builder.AppendLine(ImportExportManager.GetXmlNode(Daldevel.RemoteDesktopManager.Properties.UIResources.lblHost, treeViewLogs.Model.GetValue(iter, 10)?.ToString() ?? string.Empty));
                    builder.AppendLine(ImportExportManager.GetXmlNode(Daldevel.RemoteDesktopManager.Properties.UIResources.lblConnectionType, treeViewLogs.Model.GetValue(iter, 11)?.ToString() ?? string.Empty));
                    builder.AppendLine("</Table1>");
                }
                builder.AppendLine("</Data_x0020_Export>");

                try
                {
                    IO.File.WriteAllText(exportPath, builder.ToString());
                }
                catch (Exception e)
                {
                    UIManager.ShowErrorMessage(e.Message);
                }
            });
        }
    }
}
