/*
 * Lists keyboard rows from a DataTable, ordered by name, and returns the chosen DataRow. Each
 * DataRow is stored in column 3 beside its values so OnOk can read it back. OK or row activation
 * answers Ok, Default answers None and leaves Keyboard null, and Cancel answers Cancel.
 */
using System;
using System.Linq;
using Client.Helpers;
using Core;
using Gtk;

namespace Client.Windows.Select
{
	public class KeyboardSelectionWindow : BaseModalDialog
	{
		[Builder.Object] private TreeView tvKeyboards;

		public KeyboardSelectionWindow(DataTable table)
			: this(table, BuilderHelper.CreateBuilder())
		{
		}

		private KeyboardSelectionWindow(DataTable table, Builder builder)
			: base(builder.GetRawOwnedObject("KeyboardSelectionWindow"))
		{
			builder.Autoconnect(this);
			this.Translate();

			this.ReadTable(table, this.tvKeyboards.Model as ListStore);

		}

		public DataRow Keyboard { get; private set; }

		//Event handlers
		private void OnRowActivate(object sender, RowActivatedArgs args)
		{
			// Activation reuses OnOk; OnOk does not read args, so null is passed.
			this.OnOk(sender, null);
		}

		private void OnDefault(object sender, EventArgs args)
		{
			this.Respond(ResponseType.None);
			this.Hide();
		}

		private void OnCancel(object sender, EventArgs args)
		{
			this.Respond(ResponseType.Cancel);
			this.Hide();
		}

		private void OnOk(object sender, EventArgs args)
		{
			// With no selection the dialog stays open and nothing is answered.
			if (!this.tvKeyboards.Selection.GetSelected(out var iter))
				return;
			this.Keyboard = (DataRow)(this.tvKeyboards.Model as ListStore)?.GetValue(iter, 3);
			this.Respond(ResponseType.Ok);
			this.Hide();
		}

		// Privates methods

		private void ReadTable(DataTable table, ListStore store)
		{
			if(store is null)
				return;

			// Orders the rows case-insensitively by their Name value, e.g. "abc" before "Bcd",
			// before they are added.
			table.Rows.Sort((x,y) => string.Compare((string)x["Name"],(string)y["Name"],StringComparison.OrdinalIgnoreCase));

			foreach (DataRow dataRow in table.Rows)
			{
				var iterator = store.AppendValues(dataRow.Values.ToArray());
				// Column 3 keeps the whole DataRow for OnOk.
				store.SetValue(iterator, 3, dataRow);
			}

		}

	}
}
