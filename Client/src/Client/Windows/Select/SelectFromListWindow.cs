/*
 * Lists the rows of a DataTable in a modal dialog and returns the selected row. The constructor
 * builds one tree view column per ColumnBinding: image bindings get pixbuf cells, and the others
 * get resizable, sortable text cells. A hidden last model column holds each DataRow. ReadTable
 * then fills one model row per table row from the bound property names. Editable text cells write
 * changes into both the model and the DataRow, and CurrentRow reads the hidden column of the
 * selection.
 */
using System.Data;
using Client.Utils;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager;
using Daldevel.Utils;
using Gtk;

namespace Client.Windows.Select;

public class SelectFromListWindow : BaseModalDialog
{
    [UI] Image imgHeader;
    [UI] Label lblHeader;
    [UI] TreeView tvDatabase;

    public SelectFromListWindow(DataTable table, ColumnBinding[] bindings, string title = null,
        Daldevel.Drawing.Image image = null) : this(table, bindings, BuilderHelper.CreateBuilder())
    {
        if (!string.IsNullOrEmpty(title))
        {
            lblHeader.Text = title;
        }

        // When no image is passed, the application's large image is shown in the header.
        imgHeader.Pixbuf = (Gdk.Pixbuf)(image ?? ApplicationManager.Descriptor.ApplicationLarge);
    }

    SelectFromListWindow(DataTable table, ColumnBinding[] bindings, Builder builder) : base(
        builder.GetRawOwnedObject("SelectFromListWindow"))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);
        // With no bindings, the dialog gets no columns and no model.
        if (bindings == null)
        {
            return;
        }

        // Example: three bindings give four model types, with the DataRow at index 3, and that
        // index becomes RowColumnIndex.
        var types = new Type[bindings.Length + 1]; // + DataRow holder

        for (var i = 0; i < bindings.Length; i++)
        {
            TreeViewColumn column;
            if (bindings[i] is ImageColumnBinding)
            {
                types[i] = typeof(Gdk.Pixbuf);
                column = tvDatabase.AppendColumn(bindings[i].HeaderText, new CellRendererPixbuf(), "pixbuf", i);
            }
            else
            {
                types[i] = typeof(string);
                var txtCell = new CellRendererText();
                if (bindings[i].Editable)
                {
                    txtCell.Editable = true;
                    // Copies the loop index, because a closure over i would see its final value
                    // once the loop has ended.
                    var index = i;

#pragma warning disable IDE0039
                    void TxtCell_OnEdited(object _, EditedArgs args)
                    {
                        if (!tvDatabase.Model.GetIter(out var iter, new TreePath(args.Path)))
                        {
                            return;
                        }

                        var row = tvDatabase.Model.GetValue(iter, RowColumnIndex) as DataRow;

                        if (row == null)
                        {
                            return;
                        }

                        // Updates the displayed cell first, then writes the text into the DataRow
                        // column named by this binding.
                        tvDatabase.Model.SetValue(iter, index, args.NewText);

                        row[bindings[index].DataPropertyName] = args.NewText;
                    }

                    txtCell.Edited += TxtCell_OnEdited;
#pragma warning restore IDE0039
                }

                column = tvDatabase.AppendColumn(bindings[i].HeaderText, txtCell, "text", i);
                column.Resizable = true;
                // Only text columns get a sort id, so image columns can't be sorted.
                column.SortColumnId = i;
                column.SortIndicator = true;
            }

            if (bindings[i].Width.HasValue)
            {
                column.FixedWidth = (int)bindings[i].Width!.Value;
            }
        }

        types[types.Length - 1] = typeof(DataRow);
        tvDatabase.Model = new ListStore(types);
        RowColumnIndex = bindings.Length;

        ReadTable(table, bindings);
    }

    public DataRow CurrentRow
    {
        get
        {
            // Returns null when nothing is selected.
            if (!tvDatabase.Selection.GetSelected(out var model, out var treeIter))
            {
                return null;
            }

            return model.GetValue(treeIter, RowColumnIndex) as DataRow;
        }
    }

    int RowColumnIndex { get; }

    void ReadTable(DataTable table, ColumnBinding[] bindings)
    {
        // Each model row holds the bound values in column order followed by the DataRow itself,
        // which matches the types built in the constructor.
        if (table == null || bindings.IsEmpty())
        {
            return;
        }

        foreach (DataRow row in table.Rows)
        {
            tvDatabase.Model.AppendValues(bindings.Select(b => row[b.DataPropertyName]).Append(row).ToArray());
        }
    }

    void OnRowActivate(object sender, RowActivatedArgs args)
    {
        // Activating a row triggers the dialog's default action.
        ActivateDefault();
    }
}
