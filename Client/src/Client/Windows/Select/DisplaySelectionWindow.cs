/*
 * Shows the rows of a DataTable in a list and returns the row the user picks. The constructor
 * fills the list store and also stores each DataRow itself in column 4, so OnSave can hand back
 * that exact row. A double-click or Save sets SelectedDisplay and answers Apply; Save with no
 * selection and Cancel both answer Cancel.
 */
using System;
using System.Linq;
using Client.Helpers;
using Core;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using Gtk;
using Event = Gdk.Event;

namespace Client.Windows.Select
{
    public class DisplaySelectionWindow : BaseModalDialog
    {
        [Builder.Object] private readonly TreeView tvDisplays;

        public DisplaySelectionWindow(DataTable table)
            : this(table, BuilderHelper.CreateBuilder())
        {
        }

        private DisplaySelectionWindow(DataTable table, Builder builder)
            : base(builder.GetRawOwnedObject("DisplaySelectionWindow"))
        {
            builder.Autoconnect(this);
            this.Translate();

            this.ReadTable(table, (ListStore)tvDisplays.Model);

        }

        public DataRow SelectedDisplay { get; private set; }

        private void ReadTable(DataTable table, ListStore store)
        {
            // A null table leaves the list empty.
            if (table != null)
            {
                foreach (DataRow dataRow in table.Rows)
                {
                    // Row values fill the leading columns in order; column 4 then receives the
                    // whole DataRow, so the store must have a column at index 4.
                    var iterator = store.AppendValues(dataRow.Values.ToArray());
                    store.SetValue(iterator, 4, dataRow);
                }
            }
        }

        public void OnButtonClick(object sender, ButtonPressEventArgs args)
        {
            // Only double-clicks save; single presses are ignored here.
            if (args.Event.Type == EventType.TwoButtonPress)
                OnSave(sender, args);
        }

        private void OnCancel(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }

        private void OnSave(object sender, EventArgs args)
        {
            var listStore = tvDisplays.Model as ListStore;

            // Saving with nothing selected is treated as a cancel and leaves SelectedDisplay null.
            if (!tvDisplays.Selection.GetSelected(out var iter))
            {
                this.Respond(ResponseType.Cancel);
                this.Hide();
                return;
            }
            this.SelectedDisplay = (DataRow)listStore?.GetValue(iter, 4);

            this.Respond(ResponseType.Apply);
            this.Hide();
        }
    }
}
