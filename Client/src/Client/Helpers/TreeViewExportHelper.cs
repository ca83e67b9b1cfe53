/*
 * Exports the rows of a GTK tree view to CSV, HTML or XML files. AddTreeViewExportMenus adds three
 * items to a context menu. When an item is clicked, its handler copies the tree model into a
 * DataSet with one table using GetDataSet. It then passes that set to the matching SaveTo method,
 * which opens a save dialog and writes the file in the dialog's callback. The CSV and HTML writers
 * work from a DataView built by GetDataViewFromDataSet, which gives nothing unless the set holds
 * exactly one table. The DataSet overloads can also be called directly with data that doesn't come
 * from a tree.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using System.Data;
using static Daldevel.RemoteDesktopManager.Kernel;
using System.IO;
using Daldevel.RemoteDesktopManager.Managers.CredsAndSecurity;
using System.Web;
using Gtk;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Helpers;

public static class TreeViewExportHelper
{

    /// <summary>
    /// Adds Export to CSV, HTML and XML items to the end of the menu; each handler keeps the given
    /// tree view and reads its model only when the item is activated, so the export reflects the
    /// rows present at that moment. A null menu gets nothing.
    /// </summary>
    public static void AddTreeViewExportMenus(this Menu contextMenu, TreeView treeView)
    {
        if (contextMenu == null)
            return;

        var mnuExportToCsv = new MenuItem
        {
            Visible = true,
            Sensitive = true,
            Name = "mnuExportToCsv",
            Label = UIResources.mnuExportToCsv + "..."
        };

        mnuExportToCsv.Activated += ((sender, args) => mnuExportToCsvActivated(sender, args, treeView));

        var mnuExportToHtml = new MenuItem
        {
            Visible = true,
            Sensitive = true,
            Name = "mnuExportToHtml",
            Label = UIResources.mnuExportToHtml + "..."
        };

        mnuExportToHtml.Activated += ((sender, args) => mnuExportToHtmlActivated(sender, args, treeView));

        var mnuExportToXml = new MenuItem
        {
            Visible = true,
            Sensitive = true,
            Name = "mnuExportToXml",
            Label = UIResources.mnuExportToXml + "..."
        };

        mnuExportToXml.Activated += ((sender, args) => mnuExportToXmlActivated(sender, args, treeView));

        // A separator goes in only when the menu already holds items, so an empty menu starts
        // directly with the export entries.
        if (contextMenu.Children.Length != 0)
        {
            contextMenu.Add(new SeparatorMenuItem());
        }

        contextMenu.Add(mnuExportToCsv);
        contextMenu.Add(mnuExportToHtml);
        contextMenu.Add(mnuExportToXml);
    }

    /// <summary>
    /// Writes the view as comma-and-space separated text: a header of column names, then one line
    /// per row in the view's order, so any sort or filter on the view carries into the file. A null
    /// view returns before the dialog opens.
    /// </summary>
    public static void SaveToCsv(DataView dataView)
    {
        if (dataView == null)
            return;

        UIService.ShowSavePanel(new[] { "csv" }, null, false, true, (fileName =>
        {
            // When no file name comes back from the dialog, nothing is written.
            if (fileName == null)
                return;

            StreamWriter sw;
            try
            {
                sw = File.CreateText(fileName);
            }
            catch (Exception ex)
            {
                // If the file cannot be created, the error is logged and shown to the user, and
                // the export stops.
                LogManager.LogSilentError(ex);
                UIService.ShowErrorMessage(ex.Message);
                return;
            }

            string line = string.Empty;

            foreach (DataColumn column in dataView.Table.Columns)
            {
                // The empty-line test is true only before the first name is added, so only the
                // first column's name is lower-cased when it starts with "ID": columns IDSession
                // and Name give the header "idsession, Name".
                if (line == string.Empty && column.ColumnName.StartsWith("ID"))
                    line += column.ColumnName.ToLower() + ", ";

                else
                    line += column.ColumnName + ", ";
            }

            // Strips the trailing ", " left after the last name.
            sw.WriteLine(line.TrimEnd(',', ' '));

            foreach (DataRowView rowView in dataView)
            {
                line = string.Empty;

                for (var i = 0; i < rowView.Row.Table.Columns.Count; i++)
                {
                    // Dates use the application's date-time format rather than the default culture
                    // text; other values go through CsvField so an embedded comma, quote or line
                    // break can't split the field.
                    if (rowView[i] is DateTime)
                    {
                        var time = rowView[i] as DateTime?;
                        line += CsvField(time.Value.ToString(FormatManager.GetDateTimeFormat(false, true))) + ", ";
                    }
                    else
                        line += CsvField(rowView[i]?.ToString()) + ", ";
                }

                // Drops the final ", "; a table with no columns leaves an empty line.
                sw.WriteLine(line.Length >= 2 ? line.Substring(0, line.Length - 2) : line);
            }

            // Closing flushes the buffered text to the file.
            sw.Close();
        }), true);
    }

    public static void SaveToCsv(DataSet dataSet)
    {
        // Gives a null view, and so no dialog, unless the set holds exactly one table.
        SaveToCsv(GetDataViewFromDataSet(dataSet));
    }

    /// <summary>
    /// Writes a single HTML table whose first row holds the column names on a light-blue
    /// background, followed by one row per view row. Unlike the CSV path, a file that can't be
    /// created is only logged, with no message shown.
    /// </summary>
    public static void SaveToHtml(DataView dataView)
    {
        if (dataView == null)
            return;

        UIService.ShowSavePanel(FilterConsts.HTML_FILTER, null, false, true, (fileName =>
        {
            if (fileName == null)
                return;

            StreamWriter sw;
            try
            {
                sw = File.CreateText(fileName);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
                return;
            }

            sw.WriteLine("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\">");
            sw.WriteLine("<HTML>");
            sw.WriteLine("<HEAD>");
            // The page title is the saved file's name without its directory.
            sw.WriteLine("    <TITLE>" + Path.GetFileName(fileName) + "</TITLE>");
            sw.WriteLine("<META http-equiv=Content-Type content=\"text/html; charset=utf-8\">");
            sw.WriteLine(string.Empty);

            sw.WriteLine("<STYLE TYPE=\"text/css\">");
            sw.WriteLine("  body { color: black; background: white; }");
            sw.WriteLine("  table { empty-cells:show; }");
            sw.WriteLine("</STYLE>");
            sw.WriteLine("</HEAD>");
            sw.WriteLine("<BODY>");
            sw.WriteLine("<TABLE class=nb cellSpacing=0 cellPadding=2 width=\"100%\" border=1>");
            sw.WriteLine("  <TBODY>");
            sw.WriteLine("  <TR bgColor=#87cefa>");

            foreach (DataColumn column in dataView.Table.Columns)
            {
                sw.Write("    <TD class=nbc>");

                // Every column whose name starts with "ID" is lower-cased here, not only the first
                // as in the CSV header.
                if (column.ColumnName.StartsWith("ID"))
                    sw.Write(HttpUtility.HtmlEncode(column.ColumnName.ToLower()));

                else
                    sw.Write(HttpUtility.HtmlEncode(column.ColumnName));

                sw.WriteLine("</TD>");
            }

            sw.WriteLine("  </TR>");

            foreach (DataRowView rowView in dataView)
            {
                sw.Write("  <TR>");
                for (int i = 0; i < rowView.Row.Table.Columns.Count; i++)
                {
                    sw.Write("    <TD class=nbc>");
                    string text;
                    // Text is HTML-encoded so markup characters in the data appear literally;
                    // dates use the same format as the CSV export.
                    if (rowView[i] is DateTime)
                        text = HttpUtility.HtmlEncode(((DateTime?)rowView[i]).Value.ToString(FormatManager.GetDateTimeFormat(false, true)));
                    else
                        text = HttpUtility.HtmlEncode(rowView[i].ToString());

                    // An empty cell gets a non-breaking space so it still renders with its border;
                    // a DBNull value turns into an empty string and lands here too.
                    if (string.IsNullOrEmpty(text))
                        text = "&nbsp";

                    sw.Write(text);
                    sw.WriteLine("</TD>");
                }

                sw.WriteLine("  </TR>");
            }

            sw.WriteLine("</TABLE>");
            sw.WriteLine("</BODY>");
            sw.WriteLine("</HTML>");

            sw.Close();
        }), true);
    }

    public static void SaveToHtml(DataSet dataSet)
    {
        SaveToHtml(GetDataViewFromDataSet(dataSet));
    }

    /// <summary>
    /// Writes the whole DataSet through its own XML serializer, so every table it holds is written,
    /// not just a single one. A null set is checked only after the dialog returns, so the dialog
    /// still appears.
    /// </summary>
    public static void SaveToXml(DataSet dataSet)
    {
        UIService.ShowSavePanel(FilterConsts.XML_FILTER, null, false, true, (fileName =>
        {
            if (fileName == null || dataSet == null)
                return;

            dataSet.WriteXml(fileName);
        }), true);
    }

    /// <summary>
    /// Returns null for a null set or for any table count other than one; otherwise a fresh view
    /// over that table with no sort or filter.
    /// </summary>
    public static DataView GetDataViewFromDataSet(DataSet dataSet)
    {
        if (dataSet == null || dataSet.Tables.Count != 1)
            return null;

        return new DataView(dataSet.Tables[0]);
    }

    /// <summary>
    /// Copies the tree model into one DataTable, with one DataColumn for each cell renderer whose
    /// model column holds exportable data. Model columns are taken to match the renderers
    /// one-to-one and in order, so modelColumn advances once per renderer: a view column with two
    /// renderers uses up two model columns. Image and generic object columns are skipped, but
    /// modelColumn still advances because the increment sits in the loop header.
    /// </summary>
    private static DataSet GetDataSet(this TreeView treeView)
    {
        DataSet ds = new DataSet();
        ds.DataSetName = "Data Export";
        DataTable dataTable = new DataTable();
        ds.Tables.Add(dataTable);
        var modelColumn = 0;
        for (var i = 0; i < treeView.Columns.Length; i++)
        {
            for (var cellProp = 0; cellProp < treeView.Columns[i].Cells.Length; cellProp++, modelColumn++)
            {
                if (treeView.Columns[i].Cells.Length >= 1)
                {
                    var gType = treeView.Model.GetColumnType(modelColumn);
                    if (gType == Gdk.Pixbuf.GType || gType == GLib.GType.Object)
                        continue;

                    Type type;
                    // Basic GTK types map to their .NET counterparts. A text column becomes
                    // DateTime only when the renderer's current text parses as a date and every
                    // row's value does too; anything else is stored as string.
                    if (gType == GLib.GType.Boolean)
                        type = typeof(bool);
                    else if (gType == GLib.GType.Int)
                        type = typeof(int);
                    else if (gType == GLib.GType.Double)
                        type = typeof(double);
                    else if (gType == GLib.GType.Char)
                        type = typeof(char);
                    else if (treeView.Columns[i].Cells[cellProp] is CellRendererText &&
                             DateTime.TryParse((treeView.Columns[i].Cells[cellProp] as CellRendererText).Text,
                                 out _) && AllRowsAreDates(treeView, modelColumn))
                        type = typeof(DateTime);
                    else
                        type = typeof(string);

                    // Columns are named after the view column title; a repeated title gets a number
                    // appended so each name stays unique.
                    var columnName = treeView.Columns[i].Title;
                    // If the title "Host" is already taken, the loop tries "Host 2", then "Host
                    // 3", until a name is free.
                    for (var n = 2; columnName != null && dataTable.Columns.Contains(columnName); n++)
                        columnName = treeView.Columns[i].Title + " " + n;
                    var dc = new DataColumn(columnName, type);
                    dc.ColumnName = columnName;
                    dataTable.Columns.Add(dc);

                    var index = 0;
                    // Foreach visits every node of the model, nested children included,
                    // depth-first. While the table holds only the column just added, each visit
                    // creates a row; later columns fill existing rows by position, which lines up
                    // because every pass walks the model in the same order.
                    treeView.Model.Foreach((model, path, iter) =>
                    {
                        DataRow row;
                        if (dataTable.Columns.Count <= 1)
                        {
                            row = dataTable.NewRow();
                            dataTable.Rows.Add(row);
                        }
                        else
                        {
                            row = dataTable.Rows[index];
                        }

                        row[dataTable.Columns.Count - 1] = model.GetValue(iter, modelColumn);
                        
                        index++;
                        // Returning false keeps Foreach moving to the next node.
                        return false;
                    });
                }
            }
        }

        // Marks every row as unchanged, so the set carries no pending edits.
        ds.AcceptChanges();

        return ds;
    }

    /// <summary>
    /// Returns the value as is unless it contains a comma, a double quote or a line break; then it
    /// wraps the value in quotes and doubles each inner quote, so a"b becomes "a""b". A null value
    /// passes through and ends up as an empty field.
    /// </summary>
    private static string CsvField(string value)
    {
        if (value == null || value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
            return value;
        return "\"" + value.Replace("\"", "\"\"") + "\"";
    }

    /// <summary>
    /// Walks the model until a value fails to parse as a date, since Foreach stops as soon as the
    /// callback returns true. A null value fails to parse, and an empty model counts as all dates.
    /// </summary>
    private static bool AllRowsAreDates(TreeView treeView, int modelColumn)
    {
        var allDates = true;
        treeView.Model.Foreach((model, path, iter) =>
        {
            allDates = DateTime.TryParse(model.GetValue(iter, modelColumn)?.ToString(), out _);
            return !allDates;
        });
        return allDates;
    }

    /// <summary>
    /// Each handler rebuilds the DataSet from the tree at click time and hands it to the matching
    /// writer.
    /// </summary>
    private static void mnuExportToXmlActivated(object sender, EventArgs args, TreeView treeView)
    {
        SaveToXml(treeView.GetDataSet());
    }

    private static void mnuExportToHtmlActivated(object sender, EventArgs args, TreeView treeView)
    {
        SaveToHtml(treeView.GetDataSet());
    }

    private static void mnuExportToCsvActivated(object sender, EventArgs args, TreeView treeView)
    {
        SaveToCsv(treeView.GetDataSet());
    }
}
