/*
 * Modal dialog for choosing a key file path. The user can type it, browse with an open panel or,
 * when isClient is false, name a new file with a save panel. OK only responds once FilePath is
 * non-empty, and the caller reads FilePath afterward.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Gtk;

using Client.Helpers;
using Client.Views.Controls;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows
{
    public class SecurityProviderKeyfileWindow : BaseModalDialog
    {
        [Builder.Object] readonly Entry txtPath;
        [Builder.Object] readonly Button butOk;
        [Builder.Object] readonly Button butCreate;

        readonly bool isClient;

        public SecurityProviderKeyfileWindow(bool isClient) : this(isClient, BuilderHelper.CreateBuilder()) { }

        SecurityProviderKeyfileWindow(bool isClient, Builder builder) : base(builder.GetRawOwnedObject(nameof(SecurityProviderKeyfileWindow)))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            this.isClient = isClient;

            // Creating a key file is offered only when isClient is false, and OnCreate repeats the
            // same check.
            butCreate.Visible = !this.isClient;
        }

        public string FilePath
        {
            get => txtPath.Text;
            set
            {
                // A non-blank value enables OK, but setting a blank value does not disable it
                // again.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    butOk.Sensitive = true;
                }

                txtPath.Text = value;
            }
        }

        void OnOk(object sender, System.EventArgs args)
        {
            if (string.IsNullOrEmpty(FilePath))
            {
                return;
            }

            Respond(ResponseType.Ok);
            Hide();
        }

        void OnSearch(object sender, System.EventArgs args)
        {
            UIManager.ShowOpenPanel(FilterConsts.BIN_FILTER, false, (strings) =>
            {
                // Only the first chosen file is used; a null entry becomes an empty string, which
                // OnOk rejects.
                FilePath = strings[0] ?? string.Empty;
            }, txtPath.Text);
        }

        void OnCreate(object sender, System.EventArgs args)
        {
            if (isClient)
            {
                return;
            }

            UIManager.ShowSavePanel(FilterConsts.BIN_FILTER, "keyfile.bin", filename =>
            {
                // A null filename leaves the current path unchanged.
                if (filename == null)
                {
                    return;
                }

                FilePath = filename;

            }, null);
        }
    }
}
