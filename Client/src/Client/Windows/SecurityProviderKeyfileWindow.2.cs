/*
 * Runs a modal dialog that asks for a key file path, which can be typed, picked with an open
 * panel, or created with a save panel when not in client mode. Each path set through FilePath also
 * enables OK if it is not blank, and OnOk still refuses an empty path. The isClient flag both
 * hides the Create button and makes OnCreate return early.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using System;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows
{
    public class SecurityProviderKeyfileWindow : BaseModalDialog
    {
        #region UI Declarations

        [Builder.Object] private readonly Entry txtPath;
        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly Button butCreate;

        #endregion

        private readonly bool isClient;

        public SecurityProviderKeyfileWindow(bool isClient) : this(isClient, BuilderHelper.CreateBuilder())
        {
        }

        private SecurityProviderKeyfileWindow(bool isClient, Builder builder) : base(builder.GetRawOwnedObject(nameof(SecurityProviderKeyfileWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.isClient = isClient;

            // Create is hidden in client mode, and OnCreate checks isClient again before showing
            // the save panel.
            butCreate.Visible = !this.isClient;
        }

        public string FilePath
        {
            get => txtPath.Text;
            // The setter only ever enables OK and never disables it, so setting an empty or
            // whitespace path leaves the button as it was.
            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    butOk.Sensitive = true;
                }

                txtPath.Text = value;
            }
        }

        private void OnOk(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(FilePath))
            {
                return;
            }

            Respond(ResponseType.Ok);
            Hide();
        }

        private void OnSearch(object sender, EventArgs args)
        {
            // Only the first returned path is used, and a null first entry becomes an empty
            // string, which leaves OK unchanged through the setter.
            UIManager.ShowOpenPanel(FilterConsts.BIN_FILTER, false, strings => FilePath = strings[0] ?? string.Empty, txtPath.Text);
        }

        private void OnCreate(object sender, EventArgs args)
        {
            if (isClient)
            {
                return;
            }

            // The save panel suggests keyfile.bin, and a null result leaves the current path
            // untouched.
            UIManager.ShowSavePanel(FilterConsts.BIN_FILTER, "keyfile.bin", filename =>
            {
                if (filename == null)
                {
                    return;
                }

                FilePath = filename;
            });
        }
    }
}
