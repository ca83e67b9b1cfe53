/*
 * Lists the rows of a DataTable and lets the user pick one, which is returned through
 * SelectedDisplay. Each row's values fill the store's leading columns, and the DataRow itself is
 * kept in column 4, where OnSave reads it back from the selected iter.
 */
using Client.Helpers;
using Core;
using Gdk;
using Gtk;
using System;
using System.Linq;

namespace Client.Windows.Select
{
	public class DisplaySelectionWindow : BaseModalDialog
	{
		public DisplaySelectionWindow(DataTable table) : this(table, BuilderHelper.CreateBuilder())
		{
		}

		[Builder.Object]
		private readonly TreeView tvDisplays;

		private DisplaySelectionWindow(DataTable table, Builder builder) : base(builder.GetRawOwnedObject("DisplaySelectionWindow"))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			ReadTable(table, (ListStore)tvDisplays.Model);
		}

		public DataRow SelectedDisplay { get; private set; }

		void ReadTable(DataTable table, ListStore store)
		{
			if (table != null)
			{
				foreach (DataRow rdr in table.Rows)
				{
					TreeIter treeIter = store.AppendValues(rdr.Values.ToArray());
					// Column 4 keeps the whole DataRow, so the caller gets the row object itself
					// rather than the displayed strings.
					store.SetValue(treeIter, 4, rdr);
				}
			}
		}

		public void OnButtonClick(object sender, ButtonPressEventArgs args)
		{
			// Only a double-click saves; a single press does nothing here.
			if (args.Event.Type == EventType.DoubleButtonPress)
			{
				OnSave(sender, args);
			}
		}

		void OnCancel(object sender, EventArgs args)
		{
			Respond(ResponseType.Cancel);
			Hide();
		}

		void OnSave(object sender, EventArgs args)
		{
			// do we have a selection ?
			if (!tvDisplays.Selection.GetSelected(out var iter))
			{
				// Saving with nothing selected closes the dialog as Cancel and leaves
				// SelectedDisplay unchanged.
				Respond(ResponseType.Cancel);
				Hide();
				return;
			}

			SelectedDisplay = (DataRow)(tvDisplays.Model as ListStore)?.GetValue(iter, 4);
			Respond(ResponseType.Apply);
			Hide();
		}
	}
}
