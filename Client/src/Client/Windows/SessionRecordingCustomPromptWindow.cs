/*
 * Asks for the file name of a session recording. When a name is supplied it is shown read-only and
 * the user types a prefix. The full name is the prefix followed by that name; for example, prefix
 * Daily_ and name rec.mp4 give Daily_rec.mp4. Without a name, the prefix and full-name fields are
 * hidden and the user types into the name entry. The hidden full-name entry is still kept in step,
 * and it is what FileName returns.
 */
using System;
using System.IO;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows
{
    public class SessionRecordingCustomPromptWindow : BaseModalDialog 
    {
        [Builder.Object] private readonly Label lblFilePrefix;
        [Builder.Object] private readonly Label lblFullFileName;
        [Builder.Object] private readonly Entry txtPrefix;
        [Builder.Object] private readonly Entry txtFileName;
        [Builder.Object] private readonly Entry txtFullFileName;
        [Builder.Object] private readonly Button butOk;

        public SessionRecordingCustomPromptWindow(string fileName) : 
        this(fileName, BuilderHelper.CreateBuilder())
        {
        }

        private SessionRecordingCustomPromptWindow(string fileName, Builder builder) : 
            base (builder.GetRawOwnedObject("SessionRecordingCustomPromptWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                this.txtFileName.Text = fileName;
                this.txtFileName.IsEditable = false;
            }
            else
            {
                this.lblFilePrefix.Visible = false;
                this.txtPrefix.Visible = false;
                this.lblFullFileName.Visible = false;
                this.txtFullFileName.Visible = false;
            }

            this.SetControlStates();
        }

        public string FileName
        {
            get
            {
                return this.txtFullFileName.Text;
            }
        }

        private void SetControlStates()
        {
            // OK stays disabled while the full name is empty or whitespace.
            this.butOk.Sensitive = !string.IsNullOrWhiteSpace(this.txtFullFileName.Text);
        }

        private void OnOK(object sender, EventArgs args)
        {
            // Rejects any character the platform disallows in file names, and keeps the dialog
            // open after the error.
            if (this.txtFullFileName.Text.Any(s => System.IO.Path.GetInvalidFileNameChars().Contains(s)))
            {
                UIManager.ShowErrorMessage(MsgResources
                    .TheRecordingFileNameContainsIllegalCharacters);
                return;
            }

            this.Respond(ResponseType.Ok);
            this.Hide();
        }

        private void OnTextChanged(object sender, EventArgs args)
        {
            // Rebuilt from both entries on every change to either one, then OK's state is
            // refreshed.
            this.txtFullFileName.Text = this.txtPrefix.Text + this.txtFileName.Text;
            this.SetControlStates();
        }
    }
}
