/*
 * Edits the list of door codes stored in a data entry. Each row in storeCodes holds the location,
 * the shown code (a mask when protected) and the DataEntryDoorCodeValue object. The object column
 * is what SaveInConnection writes back, in row order. The add popover builds a new value and
 * appends a row for it. The edit popover changes the selected object in place and then redraws its
 * row. SetViewOnly turns the edit popover into a read-only viewer that opens from the View button.
 */
using Core;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using ConnectionEditMode = Daldevel.RemoteDesktopManager.ConnectionEditMode;

namespace Client.Views.Connections.DataEntrySettings
{
    [EditorForTypeDescriptor(typeof(DataEntryDoorCodeConnectionTypeDescriptor))]
    public class DoorCodeDataEntrySettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Column layout of storeCodes, which must match the order of values in AppendValues and
        /// SetValues.
        /// </summary>
        private const int MODEL_LOCATION_COLUMN_ID = 0;
        private const int MODEL_CODE_COLUMN_ID = 1;
        private const int MODEL_OBJECT_COLUMN_ID = 2;
        /// <summary>
        /// Shown in the code column for protected entries; the real code stays only in the object
        /// column.
        /// </summary>
        private const string HIDDEN_VALUE = "••••••";
        [Builder.Object] private readonly TreeView tvCodes;
        [Builder.Object] private readonly ListStore storeCodes;
        [Builder.Object] private readonly Button butEdit;
        [Builder.Object] private readonly Button butDelete;
        [Builder.Object] private readonly Button butView;

        [Builder.Object] private readonly Popover popAdd;
        [Builder.Object] private readonly Entry txtLocation;
        [Builder.Object] private readonly CheckButton chkIsHidden;
        [Builder.Object] private readonly TextView txtNote;
        private readonly PasswordEntry txtCode;

        [Builder.Object] private readonly Popover popEdit;
        [Builder.Object] private readonly Entry txtLocationEdit;
        [Builder.Object] private readonly CheckButton chkIsHiddenEdit;
        [Builder.Object] private readonly TextView txtNoteEdit;
        private readonly PasswordEntry txtCodeEdit;

        public DoorCodeDataEntrySettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode)
            : base(engine, connection, connectionEditMode)
        {
            popAdd.Translate();
            popEdit.Translate();
            // Each PasswordEntry wraps the builder's raw entry and is tied to its hide checkbox.
            // The add entry turns off CheckPermissions; the edit entry keeps its default.
            txtCode = new PasswordEntry(Builder.GetRawOwnedObject("txtCode"), chkIsHidden)
            {
                TouchConnection = Connection,
                CheckPermissions = false
            };
            txtCodeEdit = new PasswordEntry(Builder.GetRawOwnedObject("txtCodeEdit"), chkIsHiddenEdit)
            {
                TouchConnection = Connection
            };

            // Both hide checkboxes are disabled when the current data source must resolve
            // sensitive properties.
            chkIsHidden.Sensitive = chkIsHiddenEdit.Sensitive = !DataSourceManager.CurrentUIDataSource.MustResolveSensitiveProperties;

            // Rows must be loaded before SelectFirstValue, which otherwise finds no first row.
            LoadSettings();
            SelectFirstValue();
        }

        private DataEntryDoorCodeValue SelectedCode
        {
            get
            {
                // Returns null when no row is selected, which callers treat as nothing to edit.
                if (!tvCodes.Selection.GetSelected(out var model, out var iter))
                {
                    return null;
                }

                return model.GetValue(iter, MODEL_OBJECT_COLUMN_ID) as DataEntryDoorCodeValue;
            }
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            var doorCodes = new System.Collections.Generic.List<DataEntryDoorCodeValue>();
            // Walks every row from the first, so the saved array follows the list order and
            // includes adds, edits and removals; an empty store saves an empty array.
            if (storeCodes.GetIterFirst(out var iter))
            {
                do
                {
                    doorCodes.Add(storeCodes.GetValue(iter, MODEL_OBJECT_COLUMN_ID) as DataEntryDoorCodeValue);
                }
                while (storeCodes.IterNext(ref iter));
            }

            connectionToSave.DataEntry.DoorCodes = doorCodes.ToArray();
            return true;
        }

        public override void SetViewOnly()
        {
            base.SetViewOnly();

            // The edit popover opens from the View button with read-only fields; in this mode
            // OnClose only hides it.
            popEdit.RelativeTo = butView;
            txtLocationEdit.IsEditable = false;
            txtCodeEdit.IsEditable = false;
            txtNoteEdit.Editable = false;
            butView.Visible = true;
            butView.Sensitive = true;
            tvCodes.Sensitive = true;
        }

        private void LoadSettings()
        {
            foreach (var value in Connection.DataEntry.GetDataEntryDoorCodeValues())
            {
                // A protected value shows the mask in its row, while the object keeps the real
                // code.
                storeCodes.AppendValues(value.DoorLocation, (value.IsProtected ? HIDDEN_VALUE : value.DoorCode), value);
            }
        }

        private void SelectFirstValue()
        {
            if (tvCodes.Model.GetIterFirst(out var iter))
            {
                tvCodes.Selection.SelectIter(iter);
            }
        }

        private void OnAdd(object sender, System.EventArgs args)
        {
            txtLocation.Text = string.Empty;
            txtCode.Password = string.Empty;
            // A new code is shown in clear while it is being typed, with no security check.
            txtCode.ForceRevealWithoutSecurityCheck(true);
            txtNote.Buffer.Text = string.Empty;
            popAdd.Show();
            txtLocation.GrabFocus();
        }

        private void OnEdit(object sender, System.EventArgs args)
        {
            var doorCode = SelectedCode;
            if (doorCode == null)
            {
                return;
            }

            txtLocationEdit.Text = doorCode.DoorLocation;
            txtCodeEdit.Password = doorCode.DoorCode;
            // The code is revealed when the data source must resolve sensitive properties or when
            // the code is not protected. For example, a protected code is masked when that flag is
            // false.
            txtCodeEdit.ForceRevealWithoutSecurityCheck(DataSourceManager.CurrentUIDataSource.MustResolveSensitiveProperties || !doorCode.IsProtected);
            txtNoteEdit.Buffer.Text = doorCode.Note;
            popEdit.Show();
            txtLocationEdit.GrabFocus();
        }

        private void OnRemove(object sender, System.EventArgs args)
        {
            if (!tvCodes.Selection.GetSelected(out var iter))
            {
                return;
            }

            // After a removal the first remaining row is selected, or none if the list is now
            // empty.
            storeCodes.Remove(ref iter);

            SelectFirstValue();
        }

        private void OnCancel(object sender, System.EventArgs args)
        {
            popAdd.Hide();
        }

        private void OnCreate(object sender, System.EventArgs args)
        {
            // Location and code are required; the note may be empty. On failure the popover stays
            // open.
            if (string.IsNullOrEmpty(txtLocation.Text) || string.IsNullOrEmpty(txtCode.Password))
            {
                UIManager.ShowValidationMessage(MsgResources.PleaseEnterTheNameAndValue);
                return;
            }

            var doorCode = new DataEntryDoorCodeValue
            {
                DoorLocation = txtLocation.Text,
                DoorCode = txtCode.Password,
                IsProtected = chkIsHidden.Active,
                Note = txtNote.Buffer.Text
            };

            var iter = storeCodes.AppendValues(doorCode.DoorLocation,
                doorCode.IsProtected ? HIDDEN_VALUE : doorCode.DoorCode, doorCode);
            // Selecting the new row lets edit and delete act on it right away.
            tvCodes.Selection.SelectIter(iter);
            popAdd.Hide();
        }

        private void OnClose(object sender, System.EventArgs args)
        {
            // In view mode, closing only hides the popover, with no checks and no writes.
            if (IsViewMode)
            {
                popEdit.Hide();
                return;
            }

            if (string.IsNullOrEmpty(txtLocationEdit.Text) || string.IsNullOrEmpty(txtCodeEdit.Password))
            {
                UIManager.ShowValidationMessage(MsgResources.PleaseEnterTheNameAndValue);
                return;
            }

            // If the selection is gone or holds no door code object, nothing is written and the
            // popover stays open.
            if (!tvCodes.Selection.GetSelected(out var iter) ||
                !(storeCodes.GetValue(iter, MODEL_OBJECT_COLUMN_ID) is DataEntryDoorCodeValue doorCode))
            {
                return;
            }

            doorCode.DoorLocation = txtLocationEdit.Text;
            doorCode.DoorCode = txtCodeEdit.Password;
            doorCode.IsProtected = chkIsHiddenEdit.Active;
            doorCode.Note = txtNoteEdit.Buffer.Text;
            // The object was changed in place, so only the row's shown text needs redrawing, with
            // the mask worked out again from IsProtected.
            storeCodes.SetValues(iter, doorCode.DoorLocation, (doorCode.IsProtected ? HIDDEN_VALUE : doorCode.DoorCode), doorCode);

            tvCodes.Selection.SelectIter(iter);
            popEdit.Hide();
        }

        private void OnSelectionChanged(object sender, System.EventArgs args)
        {
            // In view mode the Edit and Delete buttons are left unchanged.
            if (IsViewMode) return;
            butEdit.Sensitive = butDelete.Sensitive = SelectedCode != null;
        }
    }
}
