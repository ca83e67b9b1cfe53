/*
 * Shows keyboard rows from a DataTable, sorted by Name, and returns the chosen row through
 * Keyboard. Three outcomes are possible: Ok with a row, None for the Default button, or Cancel.
 */
using Client.Helpers;
using Core;
using Gtk;
using System;
using System.Linq;

namespace Client.Windows.Select
{
	public class KeyboardSelectionWindow : BaseModalDialog
	{
		public KeyboardSelectionWindow(DataTable table) : this(table, BuilderHelper.CreateBuilder())
		{
		}

		[Builder.Object]
		private TreeView tvKeyboards;


		private KeyboardSelectionWindow(DataTable table, Builder builder) : base(builder.GetRawOwnedObject("KeyboardSelectionWindow"))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			ReadTable(table, tvKeyboards.Model as ListStore);
		}

		public DataRow Keyboard { get; private set; }

		/// <summary>
		/// Activating a row, for example by double-clicking it, behaves like pressing OK.
		/// </summary>
		void OnRowActivate(object sender, RowActivatedArgs args)
		{
			OnOk(sender, null);
		}

		void OnDefault(object sender, EventArgs args)
		{
			// None tells the caller to use the default keyboard; Keyboard is not set.
			Respond(ResponseType.None);
			Hide();
		}

		void OnCancel(object sender, EventArgs args)
		{
			Respond(ResponseType.Cancel);
			Hide();
		}

		/// <summary>
		/// With no selection, OK does nothing and the dialog stays open.
		/// </summary>
		void OnOk(object sender, EventArgs args)
		{
			if (!tvKeyboards.Selection.GetSelected(out var iter))
				return;
			// Column 3 holds the DataRow stored by ReadTable.
			Keyboard = (DataRow)(tvKeyboards.Model as ListStore)?.GetValue(iter, 3);
			Respond(ResponseType.Ok);
			Hide();
		}

		void ReadTable(DataTable table, ListStore store)
		{
			if (store == null)
			{
				return;
			}

			// The caller's table rows are sorted in place, case-insensitively by Name, so the
			// caller's table also changes order; "abc" sorts before "Bcd".
			table.Rows.Sort((x, y) =>
				string.Compare((string)x["Name"], (string)y["Name"], StringComparison.OrdinalIgnoreCase));

			foreach (DataRow rdr in table.Rows)
			{
				TreeIter treeIter = store.AppendValues(rdr.Values.ToArray());
				store.SetValue(treeIter, 3, rdr);
			}
		}
	}
}
