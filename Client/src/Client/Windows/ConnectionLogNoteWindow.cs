/*
 * Edits or shows a connection log note in a modal dialog whose Message property reads and writes
 * the notes buffer. In read-only mode the notes view is disabled and the title changes to the view
 * title. Ok is enabled only while the note contains non-whitespace text.
 */
using Client.Helpers;
using Client.Views;

using Daldevel.RemoteDesktopManager.Properties;

using System;
using GLib;
using Gtk;

using Object = GLib.Object;

namespace Client.Windows
{
    public class ConnectionLogNoteWindow : BaseModalDialog
    {
        [Builder.Object] private readonly Gtk.Label lblTitle;
        [Builder.Object] private readonly TextView txtNotes;
        [Builder.Object] private readonly Gtk.Button butOk;

        public ConnectionLogNoteWindow(bool readOnly = false)
            : this(BuilderHelper.CreateBuilder())
        {
            // This runs after the private constructor has bound the widgets, so txtNotes and
            // lblTitle are already set.
            if (readOnly)
            {
                txtNotes.Sensitive = false;
                lblTitle.Text = UIResources.lblViewEntryComment;
            }
        }

        bool enableMessage = true;
        private ConnectionLogNoteWindow(Builder builder)
            : base(builder.GetRawOwnedObject(nameof(ConnectionLogNoteWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }

        public string Message
        {
            get => txtNotes.Buffer.Text;

            set => txtNotes.Buffer.Text = value ?? string.Empty;
        }

        private void OnNoteChange(object sender, EventArgs args)
        {
            // Whitespace-only text keeps Ok disabled, for example a note made of a single newline.
            butOk.Sensitive = !string.IsNullOrWhiteSpace(txtNotes.Buffer.Text);
        }
    }
}
