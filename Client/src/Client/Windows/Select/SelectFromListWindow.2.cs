/*
 * Shows the rows of a DataTable in a modal list dialog and reports which row the user picked. The
 * constructor builds one tree view column per ColumnBinding and backs them with a ListStore that
 * has an extra last column holding each source DataRow, then fills the store. CurrentRow reads
 * that hidden column from the current selection. Edits to editable text cells are written both to
 * the store and to the DataRow.
 */
using System;
using System.Data;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gdk;
using Gtk;
using Image = Gtk.Image;

namespace Client.Windows.Select
{
	public class SelectFromListWindow : BaseModalDialog
	{
		[UI] private Image imgHeader;

		[UI] private Label lblHeader;

		[UI] private TreeView tvDatabase;

		/// <summary>
		/// The title replaces the header label only when it is non-empty; without an image, the
		/// application's large icon is used.
		/// </summary>
		public SelectFromListWindow(DataTable table, ColumnBinding[] bindings, string title = null,
			Daldevel.Drawing.Image image = null) : this(table, bindings, BuilderHelper.CreateBuilder())
		{
			if (!string.IsNullOrEmpty(title))
				lblHeader.Text = title;

			imgHeader.Pixbuf = (Pixbuf)(image ?? ApplicationManager.Descriptor.ApplicationLarge);
		}

		private SelectFromListWindow(DataTable table, ColumnBinding[] bindings, Builder builder) : base(
			builder.GetRawOwnedObject("SelectFromListWindow"))
		{
			builder.Autoconnect(this);

			BuilderHelper.Translate(this);

			// With null bindings, no columns, model or rows are set up.
			if (bindings is null) return;

			// There is one slot per binding plus a trailing DataRow slot. With three bindings,
			// columns 0 to 2 show data and column 3 holds the row, so RowColumnIndex is 3.
			var types = new Type[bindings.Length + 1];
			for (var i = 0; i < bindings.Length; i++)
			{
				TreeViewColumn column;
				if (bindings[i] is ImageColumnBinding)
				{
					types[i] = typeof(Pixbuf);
					column = tvDatabase.AppendColumn(bindings[i].HeaderText, new CellRendererPixbuf(), "pixbuf", i);
				}
				else
				{
					types[i] = typeof(string);
					var renderer = new CellRendererText();
					if (bindings[i].Editable)
					{
						renderer.Editable = true;
						// The for variable is shared across iterations, so each handler needs its
						// own copy; capturing i would make every handler see bindings.Length.
						var index = i;
						renderer.Edited += (_, args) =>
						{
							if (!tvDatabase.Model.GetIter(out var iter, new TreePath(args.Path))) return;
							if (!(tvDatabase.Model.GetValue(iter, RowColumnIndex) is DataRow row)) return;

							tvDatabase.Model.SetValue(iter, index, args.NewText);
							row[bindings[index].DataPropertyName] = args.NewText;
						};
					}

					column = tvDatabase.AppendColumn(bindings[i].HeaderText, renderer, "text", i);
					column.Resizable = true;
					// Only text columns are made sortable and resizable; image columns get
					// neither.
					column.SortColumnId = i;
					column.SortIndicator = true;
				}

				if (bindings[i].Width != null)
					column.FixedWidth = (int)bindings[i].Width.Value;
			}

			types[^1] = typeof(DataRow);

			tvDatabase.Model = new ListStore(types);

			RowColumnIndex = bindings.Length;
			ReadTable(table, bindings);
		}

		public DataRow CurrentRow
		{
			get
			{
				if (!tvDatabase.Selection.GetSelected(out var model, out var iter)) return null;
				return model.GetValue(iter, RowColumnIndex) as DataRow;
			}
		}

		private int RowColumnIndex { get; }

		private void ReadTable(DataTable table, ColumnBinding[] bindings)
		{
			if (table is null || bindings.IsEmpty()) return;

			foreach (DataRow row in table.Rows)
			{
				tvDatabase.Model.AppendValues(bindings.Select(b => row[b.DataPropertyName])
					.Append(row)
					.ToArray());
			}
		}

		private void OnRowActivate(object sender, RowActivatedArgs args)
		{
			ActivateDefault();
		}
	}
}
