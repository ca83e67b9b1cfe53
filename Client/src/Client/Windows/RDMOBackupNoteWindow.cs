using Client.Helpers;
using Gtk;

namespace Client.Windows
{
    /// <summary>
    /// RDMO BackupNote window.
    /// </summary>
    public class RDMOBackupNoteWindow : BaseModalDialog
    {
        #region Design Field
      [Builder.Object] readonly TextView txtNotes;
      [Builder.Object] readonly Button butOk;
        #endregion

        public RDMOBackupNoteWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private RDMOBackupNoteWindow(Builder builder) : base(builder.GetRawOwnedObject("RDMOBackupNoteWindow"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);
        }

        /// <summary>
        /// Setting and getting backups notes.
        /// </summary>
        public string Note
        {
            get
            {
                return this.txtNotes.Buffer.Text;
            }
            set
            {
                // A null note becomes an empty string, as the text buffer is given text rather
                // than null.
                this.txtNotes.Buffer.Text = value ?? string.Empty;
            }
        }

        /// <summary>
        /// Setting readonly value.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return !this.txtNotes.Editable;
            }
            set
            {
                // Passed inverted to Editable, so setting ReadOnly to true locks the text
                // and false makes it editable; the getter reads it back the same way.
                this.txtNotes.Editable = !value;
            }
        }

        private void OnNoteChange(object sender, System.EventArgs args)
        {
            // OK is enabled only while the note holds non-whitespace text, so a blank note cannot
            // be confirmed.
            this.butOk.Sensitive = !string.IsNullOrWhiteSpace(this.txtNotes.Buffer.Text);
        }
    }
}
