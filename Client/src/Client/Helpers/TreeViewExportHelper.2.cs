/*
 * Exports the data shown in a GTK TreeView to CSV, HTML or XML files. AddTreeViewExportMenus
 * appends three menu items. On each click, their handlers copy the view's model into a one-table
 * DataSet through GetDataSet and pass it to the matching SaveTo method. The CSV and HTML writers
 * need a DataView, which GetDataViewFromDataSet builds from a DataSet holding exactly one table.
 * Every save opens UIService.ShowSavePanel and writes the file only inside its callback, after a
 * file name is chosen.
 */
using System;
using System.Data;
using System.IO;
using System.Web;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using GTK = Gtk;
using Task = System.Threading.Tasks.Task;

namespace Client.Helpers
{
    public static class TreeViewExportHelper
    {
        /// <summary>
        /// Returns without change on a null menu. Each handler captures treeView, so the export
        /// reads the model as it is when the item is clicked, not when the menu is built.
        /// </summary>
        public static void AddTreeViewExportMenus(this Menu contextMenu, TreeView treeView)
        {
            if (contextMenu == null)
                return;

            GTK.MenuItem mnuExportToCsv = new GTK.MenuItem
            {
                Visible = true,
                Sensitive = true,
                Name = "mnuExportToCsv",
                Label = UIResources.mnuExportToCsv + "..."
            };

            mnuExportToCsv.Activated += delegate(object sender, EventArgs args) { MnuExportToCsvActivated(sender, args, treeView); };

            GTK.MenuItem mnuExportToHtml = new GTK.MenuItem()
            {
                Visible = true,
                Sensitive = true,
                Name = "mnuExportToHtml",
                Label = UIResources.mnuExportToHtml + "..."
            };

            mnuExportToHtml.Activated += delegate(object sender, EventArgs args) { MnuExportToHtmlActivated(sender, args, treeView); };

            GTK.MenuItem mnuExportToXml = new GTK.MenuItem()
            {
                Visible = true,
                Sensitive = true,
                Name = "mnuExportToXml",
                Label = UIResources.mnuExportToXml + "..."
            };

            mnuExportToXml.Activated += delegate(object sender, EventArgs args) { MnuExportToXmlActivated(sender, args, treeView); };

            // A separator is added only when the menu already holds items, so an empty menu starts
            // directly with the export entries.
            if (contextMenu.Children.Length > 0)
                contextMenu.Add(new SeparatorMenuItem());

            contextMenu.Add(mnuExportToCsv);
            contextMenu.Add(mnuExportToHtml);
            contextMenu.Add(mnuExportToXml);
        }

        /// <summary>
        /// A null view returns before any dialog opens. Fields are joined with ", " and a value
        /// that contains a comma, quote or line break is quoted, with inner quotes doubled.
        /// </summary>
        public static void SaveToCsv(DataView dataView)
        {
            if (dataView == null)
                return;

            // The callback gets a null file name when the dialog is cancelled, and then nothing is
            // written.
            UIService.ShowSavePanel(new[] { "csv" }, null, false, true, fileName =>
            {
                if (fileName == null)
                    return;

                StreamWriter streamWriter;
                // If the file cannot be created, the error is logged and shown to the user, and the
                // export ends.
                try
                {
                    streamWriter = File.CreateText(fileName);
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex);
                    UIService.ShowErrorMessage(ex.Message);
                    return;
                }

                // Header names are written as they are, without CsvField. Only a first column
                // whose name starts with "ID" is lowercased, because textRow is empty just before
                // that first column: columns IDX and IDY give the header "idx, IDY".
                var textRow = String.Empty;
                foreach (DataColumn column in dataView.Table.Columns)
                {
                    //convert field with ID as first field in header text
                    if (textRow == String.Empty && column.ColumnName.StartsWith(@"ID"))
                        textRow += column.ColumnName.ToLower() + @", ";
                    else
                        textRow += column.ColumnName + @", ";
                }

                // Removes the trailing ", " left by the loop.
                streamWriter.WriteLine(textRow.Length >= 2 ? textRow.Substring(0, textRow.Length - 2) : textRow);

                foreach (DataRowView row in dataView)
                {
                    textRow = String.Empty;
                    for (var i = 0; i < row.Row.Table.Columns.Count; i++)
                    {
                        // DateTime cells use the application's date-time format; any other value
                        // becomes text by string concatenation, so a null cell gives an empty
                        // field. Example: the values a and b,c give the line a, "b,c".
                        if (row[i] is DateTime)
                            textRow += CsvField(((DateTime)row[i]).ToString(FormatManager.GetDateTimeFormat())) + @", ";
                        else
                            textRow += CsvField(@"" + row[i]) + @", ";
                    }

                    streamWriter.WriteLine(textRow.Length >= 2 ? textRow.Substring(0, textRow.Length - 2) : textRow);
                }

                streamWriter.Close();

            }, true);
        }

        /// <summary>
        /// Writes nothing, and opens no dialog, unless the DataSet holds exactly one table (see
        /// GetDataViewFromDataSet).
        /// </summary>
        public static void SaveToCsv(DataSet dataSet)
        {
            SaveToCsv(GetDataViewFromDataSet(dataSet));
        }

        public static void SaveToHtml(DataView dataView)
        {
            if (dataView == null)
                return;

            UIService.ShowSavePanel(FilterConsts.HTML_FILTER, null, false, true, fileName =>
            {
                if (fileName == null)
                    return;

                StreamWriter streamWriter;
                try
                {
                    streamWriter = File.CreateText(fileName);
                }
                catch (Exception ex)
                {
                    // Unlike the CSV export, a failure to create the file is only logged; the user
                    // sees no message.
                    LogManager.LogSilentError(ex);
                    return;
                }

                streamWriter.WriteLine(@"<!DOCTYPE HTML PUBLIC ""-//W3C//DTD HTML 4.0 Transitional//EN"">");
                streamWriter.WriteLine(@"<HTML>");
                streamWriter.WriteLine(@"<HEAD>");
                streamWriter.WriteLine(@"    <TITLE>" + Path.GetFileName(fileName) + @"</TITLE>");
                streamWriter.WriteLine(@"<META http-equiv=Content-Type content=""text/html; charset=utf-8"">");
                streamWriter.WriteLine(string.Empty);
                streamWriter.WriteLine(@"<STYLE TYPE=""text/css"">");
                streamWriter.WriteLine(@"  body { color: black; background: white; }");
                streamWriter.WriteLine(@"  table { empty-cells:show; }");
                streamWriter.WriteLine(@"</STYLE>");
                streamWriter.WriteLine(@"</HEAD>");
                streamWriter.WriteLine(@"<BODY>");
                streamWriter.WriteLine(@"<TABLE class=nb cellSpacing=0 cellPadding=2 width=""100%"" border=1>");
                streamWriter.WriteLine(@"  <TBODY>");
                streamWriter.WriteLine(@"  <TR bgColor=#87cefa>");

                foreach (DataColumn column in dataView.Table.Columns)
                {
                    streamWriter.Write(@"    <TD class=nbc>");

                    // Here every column whose name starts with "ID" is lowercased, not just the
                    // first one as in the CSV header.
                    if (column.ColumnName.StartsWith("ID"))
                        streamWriter.Write(HttpUtility.HtmlEncode(column.ColumnName.ToLower()));
                    else
                        streamWriter.Write(HttpUtility.HtmlEncode(column.ColumnName));

                    streamWriter.WriteLine(@"</TD>");
                }

                streamWriter.WriteLine(@"  </TR>");

                foreach (DataRowView row in dataView)
                {
                    streamWriter.Write(@"  <TR>");
                    for (var i = 0; i < row.Row.Table.Columns.Count; i++)
                    {
                        streamWriter.Write(@"    <TD class=nbc>");
                        var text = row[i] is DateTime
                            ? HttpUtility.HtmlEncode(((DateTime)row[i]).ToString(FormatManager.GetDateTimeFormat()))
                            : HttpUtility.HtmlEncode("" + row[i]);
                        // An empty cell gets a non-breaking space entity, so the cell is not left
                        // empty.
                        if (String.IsNullOrEmpty(text))
                            text = "&nbsp";
                        streamWriter.Write(text);
                        streamWriter.WriteLine(@"</TD>");
                    }

                    streamWriter.WriteLine(@"  </TR>");
                }

                streamWriter.WriteLine(@"</TABLE>");
                streamWriter.WriteLine(@"</BODY>");
                streamWriter.WriteLine(@"</HTML>");

                streamWriter.Close();
            }, true);
        }

        /// <summary>
        /// Same one-table rule as the CSV overload: any other DataSet writes nothing.
        /// </summary>
        public static void SaveToHtml(DataSet dataSet)
        {
            SaveToHtml(GetDataViewFromDataSet(dataSet));
        }

        public static void SaveToXml(DataSet dataSet)
        {
            // The dialog opens even for a null DataSet, because the null check runs only after a
            // file is chosen; then nothing is written. WriteXml writes every table in the set, so
            // XML has no one-table limit.
            UIService.ShowSavePanel(FilterConsts.XML_FILTER, null, false, true, fileName =>
            {
                if (fileName == null)
                    return;

                if (dataSet == null)
                    return;

                dataSet.WriteXml(fileName);
            }, true);
        }

        /// <summary>
        /// Returns null for a null set, or for a set with zero or several tables; the SaveTo
        /// methods treat null as nothing to export.
        /// </summary>
        public static DataView GetDataViewFromDataSet(DataSet dataSet)
        {
            if (dataSet == null || dataSet.Tables.Count != 1)
                return null;

            var dataTable = dataSet.Tables[0];
            return new DataView(dataTable);
        }

        /// <summary>
        /// Builds one DataTable whose columns follow the view's renderers from left to right. The
        /// variable index counts model columns and advances once per renderer, whether or not that
        /// renderer is exported, so the code relies on the nth renderer showing the nth model
        /// column.
        /// </summary>
        private static DataSet GetDataSet(this TreeView treeView)
        {
            DataSet dataSet = new DataSet();
            dataSet.DataSetName = "Data Export";
            DataTable dataTable = new DataTable();
            dataSet.Tables.Add(dataTable);

            var index = 0;

            for (int i = 0; i < treeView.Columns.Length; i++)
            {
                for (int ii = 0; ii < treeView.Columns[i].Cells.Length; ii++)
                {
                    if (treeView.Columns[i].Cells.Length >= 1)
                    {
                        GLib.GType columnType = treeView.Model.GetColumnType(index);
                        // Image and object model columns are skipped, but index still advances
                        // past them below.
                        if (columnType == Gdk.Pixbuf.GType || columnType == GLib.GType.Object)
                        {
                            //skip column, nothing to export
                        }
                        else
                        {
                            Type type;
                            if (columnType == GLib.GType.Boolean)
                                type = typeof(bool);
                            else if (columnType == GLib.GType.Int)
                                type = typeof(int);
                            else if (columnType == GLib.GType.Double)
                                type = typeof(double);
                            else if (columnType == GLib.GType.Char)
                                type = typeof(char);
                            else
                            {
                                // A string model column becomes DateTime only if the renderer's
                                // current text parses as a date and every value in the model
                                // column parses as well. That text is whatever the renderer
                                // last drew.
                                if (treeView.Columns[i].Cells[ii] is CellRendererText && DateTime.TryParse(((CellRendererText)treeView.Columns[i].Cells[ii]).Text, out _) && AllValuesAreDates(treeView.Model, index))
                                    type = typeof(DateTime);
                                else
                                    type = typeof(string);
                            }

                            // The column title becomes the DataTable column name; a repeated title
                            // gets a number appended so each name stays unique.
                            var columnName = treeView.Columns[i].Title;
                            // Example: a second column titled Name becomes "Name 2", and a third
                            // becomes "Name 3".
                            for (var n = 2; columnName != null && dataTable.Columns.Contains(columnName); n++)
                                columnName = treeView.Columns[i].Title + " " + n;
                            DataColumn dt = new DataColumn(columnName, type);
                            dt.ColumnName = columnName;
                            dataTable.Columns.Add(dt);
                            int dtCnt = 0;
                            // Foreach visits every node of the model in the same order on each
                            // pass. The first exported column creates one DataRow per node. Later
                            // columns fill those rows by position through dtCnt, writing into the
                            // newest DataColumn.
                            treeView.Model.Foreach(delegate(ITreeModel model, global::Gtk.TreePath path, TreeIter iter)
                            {
                                DataRow dr;
                                if (dataTable.Columns.Count > 1)
                                    dr = dataTable.Rows[dtCnt];
                                else
                                {
                                    dr = dataTable.NewRow();
                                    dataTable.Rows.Add(dr);
                                }
                                dr[dataTable.Columns.Count - 1] = model.GetValue(iter, index);
                                dtCnt++;
                                // Returning false keeps Foreach going through all nodes.
                                return false;
                            });
                        }
                    }
                    index++;
                }
            }

            // Marks every row as unchanged, so the set is written with no pending edits.
            dataSet.AcceptChanges();

            return dataSet;
        }

        /// <summary>
        /// Returns true for an empty model. A value that is not a string counts as a non-date,
        /// because the as cast yields null and TryParse fails on null.
        /// </summary>
        private static bool AllValuesAreDates(ITreeModel model, int column)
        {
            var allDates = true;
            model.Foreach(delegate(ITreeModel m, global::Gtk.TreePath path, TreeIter iter)
            {
                if (!DateTime.TryParse(m.GetValue(iter, column) as string, out _))
                {
                    allDates = false;
                    // Returning true stops Foreach at the first value that does not parse.
                    return true;
                }
                return false;
            });
            return allDates;
        }

        /// <summary>
        /// Example: the value say "hi" becomes "say ""hi""", with the inner quotes doubled and
        /// outer quotes added. A value with none of the four characters is returned unchanged.
        /// </summary>
        private static string CsvField(string value)
        {
            if (value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
                return value;
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Each menu handler builds a fresh DataSet from the view and hands it to the matching save
        /// method.
        /// </summary>
        private static void MnuExportToXmlActivated(object sender, EventArgs args, TreeView treeView)
        {
            SaveToXml(treeView.GetDataSet());
        }

        private static void MnuExportToHtmlActivated(object sender, EventArgs args, TreeView treeView)
        {
            SaveToHtml(treeView.GetDataSet());
        }

        private static void MnuExportToCsvActivated(object sender, EventArgs args, TreeView treeView)
        {
            SaveToCsv(treeView.GetDataSet());
        }
    }
}
