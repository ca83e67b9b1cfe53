/*
 * Shows and edits a connection's secure note, keeping the stored text out of the editor until the
 * user may and chooses to see it. The constructor fills the note type combo and loads either the
 * stored note or a fixed mask string into the editor that matches the type. The reveal button and
 * the IsViewing setter switch between the two through LoadData. SaveInConnection uses the
 * first-load protection flag and the revealed state to decide whether the editor text is real note
 * content that may be written back.
 */
using System;
using Client.Controls;
using Client.Views.TextEditor;
using Gdk;
using Daldevel.RemoteDesktopManager.Business;
using Client.Utils;
using Client.Views.TextEditor.Markdown;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Views.Connections.DataEntrySettings
{
    [EditorForTypeDescriptor(typeof(DataEntrySecureNoteConnectionTypeDescriptor))]
    public class SecureNoteDataEntrySettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Column of the type combo's model that holds the SecureNoteType value read by
        /// SelectedNoteType.
        /// </summary>
        private const int NOTE_TYPE_VALUE_COLUMN = 1;
        /// <summary>
        /// Mask shown in place of a protected note whose stored type is RichText. It is a complete
        /// RTF document, so it can stand where RTF content is expected.
        /// </summary>
        private const string HideRtf = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang4105{\\fonttbl{\\f0\\fnil\\fcharset0 Tahoma;}}\\viewkind4\\uc1\\pard\\f0\\fs17 ••••••••••••••••••••\\fs17\\par}";
        /// <summary>
        /// Mask shown in place of a protected note of any other type.
        /// </summary>
        private const string HideText = "••••••••••••••••••••";

        [Builder.Object] private readonly Gtk.Button butRevealNote;
        [Builder.Object] private readonly Gtk.ComboBox cbType;
        [Builder.Object] private readonly Gtk.CheckButton chkIsSensitive;
        [Builder.Object] private readonly Gtk.Stack stackView;
        [Builder.Object] private readonly Gtk.SizeGroup sgMarkDown;
        [Builder.Object] private readonly Gtk.TextView txtNote;
        [Builder.Object] private readonly Gtk.Stack stack;

        private bool isNoteRevealed;
        private bool secureNoteIsProtectedFirstLoad;
        private readonly WebView webView;
        private readonly MarkDownEditorView markdownEditor;
        private string plainText;
        private string rtfText;
        private bool canViewSensitive;

        public SecureNoteDataEntrySettingsView(Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode)
        {
            this.canViewSensitive = EngineCurrencyManager.CurrentUIEngine.Role.CanViewSensitiveInformation(connection);

            this.markdownEditor = new MarkDownEditorView();
            this.stack.AddNamed(this.markdownEditor, "markdown");

            var forceSecureFieldsWhenAvailable = DataSourceManager.CurrentUIDataSource.ForceSecureFieldsWhenAvailable;
            // The sensitive box starts ticked when the entry is flagged or the data source forces
            // secure fields. Whether the note was stored as protected at first load decides later
            // whether the editor text may be saved.
            this.secureNoteIsProtectedFirstLoad = connection.DataEntry.SecureNoteIsProtected;
            this.chkIsSensitive.Active = this.secureNoteIsProtectedFirstLoad || forceSecureFieldsWhenAvailable;
            // The box is locked whenever the data source forces secure fields. Otherwise it stays
            // editable if the user may view sensitive data, or if the note is not protected yet.
            this.chkIsSensitive.Sensitive = !forceSecureFieldsWhenAvailable && (canViewSensitive || this.Connection != null && !this.Connection.DataEntry.SecureNoteIsProtected);
            // The reveal button only makes sense for a note that is stored as protected and still
            // marked sensitive.
            this.butRevealNote.Visible = this.chkIsSensitive.Active && this.Connection != null && this.Connection.DataEntry.SecureNoteIsProtected; 
            this.butRevealNote.Sensitive = canViewSensitive;

            if (this.butRevealNote.Visible)
            {
                // isNoteRevealed is still false here, so the button starts with the View label.
                this.butRevealNote.Label = this.isNoteRevealed ? UIResources.lblHide : UIResources.lblView;
            }

            if (DataSourceManager.CurrentUIDataSource.MustResolveSensitiveProperties && forceSecureFieldsWhenAvailable)
            {
                // Runs before the note text is read below.
                ActionManager.ResolveSensitives(this.Connection);
            }

            this.cbType.PopulateLocalized(((SecureNoteType t) => t == connection.DataEntry.SecureNoteType ), new[] { SecureNoteType.RichText }, null);
            // A protected note starts masked, so the real text is never placed in the editor until
            // it is revealed.
            var rtf = (!this.isNoteRevealed && this.Connection.DataEntry.SecureNoteIsProtected) ? this.GetHideString() : connection.DataEntry.SecureNoteRtf;

            this.LoadData(this.SelectedNoteType, rtf);
        }

        /// <summary>
        /// Setting this reloads the editor with the real text or with the mask. Unlike
        /// OnRevealNote, it checks no permission and does not update the button label.
        /// </summary>
        public bool IsViewing
        {
            get => this.isNoteRevealed;
            set
            {
                this.isNoteRevealed = value;
                var rtf = (!this.isNoteRevealed && this.Connection.DataEntry.SecureNoteIsProtected) ? this.GetHideString() : this.Connection.DataEntry.SecureNoteRtf;
                this.LoadData(this.SelectedNoteType, rtf);
            }
        }

        public override void SetViewOnly()
        {
            base.SetViewOnly();
            this.chkIsSensitive.Visible = false;
            // The reveal button stays usable in view-only mode when the user may view sensitive
            // data.
            this.butRevealNote.Sensitive = canViewSensitive;
            this.markdownEditor.SetViewOnlyMode();
        }

        /// <summary>
        /// Falls back to Markdown when no combo row is active.
        /// </summary>
        private SecureNoteType SelectedNoteType => this.cbType.GetActiveIter(out var iter) ? (SecureNoteType) this.cbType.Model.GetValue(iter, NOTE_TYPE_VALUE_COLUMN) : SecureNoteType.Markdown;

        public override bool SaveInConnection(Connection connectionToSave)
        {
            connectionToSave.DataEntry.SecureNoteType = this.SelectedNoteType;
            // Without view permission, a protected note keeps both its flag and its stored text.
            if (canViewSensitive || !connectionToSave.DataEntry.SecureNoteIsProtected)
            {
                connectionToSave.DataEntry.SecureNoteIsProtected = this.chkIsSensitive.Active;
                // A note protected at first load and never revealed still holds the mask in the
                // editor. Skipping it here keeps the mask from overwriting the stored note.
                if (!this.secureNoteIsProtectedFirstLoad || this.isNoteRevealed)
                {
                    switch (this.SelectedNoteType)
                    {
                        case SecureNoteType.Text:
                            connectionToSave.DataEntry.SecureNoteRtf = this.txtNote.Buffer.Text;
                            break;
                        case SecureNoteType.Markdown:
                            connectionToSave.DataEntry.SecureNoteRtf = this.markdownEditor.Text;
                            break;
                    }
                }
            }

            return true;
        }

        private string GetHideString()
        {
            // The mask is chosen from the stored type, not from the type selected in the combo.
            if (this.Connection.DataEntry.SecureNoteType == SecureNoteType.RichText)
            {
                return HideRtf;
            }
            return HideText;
        }

        /// <summary>
        /// Only the Text and Markdown types are loaded into an editor. Any other type leaves both
        /// editors unchanged.
        /// </summary>
        private void LoadData(SecureNoteType noteType, string data)
        {
            switch (noteType)
            {
                case SecureNoteType.Text:
                    this.txtNote.Buffer.Text = data;
                    break;
                case SecureNoteType.Markdown:
                    this.markdownEditor.Text = data;
                    break;
            }
        }

        /// <summary>
        /// Switches the stack page to match the chosen type. The page names must match those the
        /// pages were added under.
        /// </summary>
        private void OnNoteTypeChanged(object sender, EventArgs args)
        {
            switch (this.SelectedNoteType)
            {
                case SecureNoteType.Text:
                    this.stack.SetVisibleChildFull("text", StackTransitionType.None);
                    break;
                case SecureNoteType.Markdown:
                    this.stack.SetVisibleChildFull("markdown", StackTransitionType.None);
                    this.markdownEditor.ShowAllTabs();
                    break;
            }
        }

        private void OnRevealNote(object sender, EventArgs args)
        {
            // Does nothing for unprotected notes or for users who may not view sensitive data.
            if (!this.Connection.DataEntry.SecureNoteIsProtected || !canViewSensitive)
            {
                return;
            }

            this.isNoteRevealed = !this.isNoteRevealed;
            this.butRevealNote.Label = this.isNoteRevealed ? UIResources.lblHide : UIResources.lblView;
            var rtf = (!this.isNoteRevealed && this.Connection.DataEntry.SecureNoteIsProtected) ? this.GetHideString() : this.Connection.DataEntry.SecureNoteRtf;
            this.LoadData(this.SelectedNoteType, rtf);
        }
    }
}
