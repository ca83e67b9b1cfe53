/*
 * Edits the settings for opening a database file: its path or URL, password, key file, and
 * separate server credentials used when opening from a URL. The open-from-URL check button
 * switches between a browse button for local files and a button that asks for server credentials;
 * SetControlStates applies that choice and the toggle handler re-runs it. The server username and
 * password have no entry widgets and are held in two fields filled by LoadSettings or the login
 * dialog and written back by SaveSettings. The browse handlers open a file panel starting in the
 * folder of the current path and copy the first chosen file into its entry.
 */
using Client.Helpers;
using Client.Views.Controls;
using Client.Views.MyAccountSettings.General;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.IO;
using Gtk;

namespace Client.Views.MyAccountSettings.Credentials
{
    public class KeePassMyAccountSettingsView : BaseMyAccountSettingsView
    {
        [Gtk.Builder.Object] private readonly Gtk.Entry txtFilename;
        [Gtk.Builder.Object] private readonly Gtk.Entry txtKeyfile;
        [Gtk.Builder.Object] private readonly Gtk.Button butBrowseFilename;
        [Gtk.Builder.Object] private readonly Gtk.Button butFindKeyfile;
        [Gtk.Builder.Object] private readonly Gtk.Button butServerCredentials;
        [Gtk.Builder.Object] private readonly Gtk.CheckButton chkOpenFromURL;
        private readonly PasswordEntry txtPassword;
        /// <summary>
        /// Held only in memory between LoadSettings, the server-credentials dialog and
        /// SaveSettings; ClearCredentials blanks both.
        /// </summary>
        private string serverPassword;
        private string serverUsername;

        public KeePassMyAccountSettingsView(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine) : this(BuilderHelper.CreateBuilder(), engine)
        {
        }

        private KeePassMyAccountSettingsView(Gtk.Builder builder, Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine) : base(engine, builder.GetRawOwnedObject(nameof(KeePassMyAccountSettingsView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            var passwordVisibilityButton = new PasswordVisibilityButton(builder.GetRawOwnedObject("butRevealPassword"))
            {
                Visible = !PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings
            };
            // A hidden reveal button is passed as null, so the entry gets no reveal control when
            // policy forbids revealing.
            txtPassword = new PasswordEntry(builder.GetRawOwnedObject(nameof(txtPassword)), passwordVisibilityButton.Visible ? passwordVisibilityButton : null);
            // Runs once txtPassword exists so the browse and server buttons match the check
            // button's initial state.
            this.SetControlStates();
        }

        public override void ClearCredentials()
        {
            this.txtFilename.Text = string.Empty;
            this.txtPassword.Password = string.Empty;
            this.txtKeyfile.Text = string.Empty;
            this.serverUsername = string.Empty;
            this.serverPassword = string.Empty;
            this.chkOpenFromURL.Active = false;
        }

        public override void SetControlStates()
        {
            base.SetControlStates();
            // Opening from a URL needs server credentials instead of a local file picker, so
            // exactly one of these two buttons is visible.
            this.butServerCredentials.Visible = this.chkOpenFromURL.Active;
            this.butBrowseFilename.Visible = !this.chkOpenFromURL.Active;
        }

        protected override void ClearSettings(Daldevel.RemoteDesktopManager.Business.DataSourceUserSettings userSettings)
        {
            userSettings.KeePassFilename = string.Empty;
            userSettings.KeePassPassword = string.Empty;
            userSettings.KeePassKeyfile = string.Empty;
            userSettings.KeePassOpenFromUrl = false;
            userSettings.KeePassServerUsername = string.Empty;
            userSettings.KeePassServerPassword = string.Empty;
        }

        protected override void LoadSettings(Daldevel.RemoteDesktopManager.Business.DataSourceUserSettings userSettings)
        {
            this.txtFilename.Text = userSettings.KeePassFilename;
            this.txtPassword.Password = userSettings.KeePassPassword;
            this.txtKeyfile.Text = userSettings.KeePassKeyfile;
            this.serverUsername = userSettings.KeePassServerUsername;
            this.serverPassword = userSettings.KeePassServerPassword;
            // The check button is set last; if this changes its state, the toggled handler updates
            // the buttons.
            this.chkOpenFromURL.Active = userSettings.KeePassOpenFromUrl;
        }

        protected override void SaveSettings(Daldevel.RemoteDesktopManager.Business.DataSourceUserSettings userSettings)
        {
            userSettings.KeePassFilename = this.txtFilename.Text;
            userSettings.KeePassPassword = this.txtPassword.Password;
            userSettings.KeePassKeyfile = this.txtKeyfile.Text;
            userSettings.KeePassOpenFromUrl = this.chkOpenFromURL.Active;
            // Server credentials are saved even when open-from-URL is off; turning the check
            // button off does not clear them.
            userSettings.KeePassServerUsername = this.serverUsername;
            userSettings.KeePassServerPassword = this.serverPassword;
        }

        protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
        {
            DataSourceManager.UserSettings.KeePassSaveLocation = saveLocation;
        }

        private void OnClickedButServerCredential(object sender, EventArgs args)
        {
            // The dialog is prefilled with the current server values; on cancel both fields stay
            // as they were.
            var result = UIService.ShowLoginUsernamePassword(Engine, this.serverUsername, this.serverPassword,
                image: ImageResources.GetSvgLargeImage(SvgNames.Keepass));
            if (result.Cancel)
            {
                return;
            }

            this.serverPassword = result.Password;
            this.serverUsername = result.UserName;
        }

        private void OnClickedBrowseFilename(object sender, EventArgs args)
        {
            string initialDir = null;

            // The panel starts in the folder of the current path, for example /home/u/db/data.kdbx
            // starts in /home/u/db; with an empty entry it gets null.
            if (!string.IsNullOrEmpty(this.txtFilename.Text))
            {
                initialDir = Path.GetDirectoryName(this.txtFilename.Text);
            }

            // The choice arrives through the callback; a null or empty result leaves the entry
            // unchanged, and only the first file is used.
            UIManager.ShowOpenPanel(new[] { "kdbx" }, false, filenames =>
            {
                if (filenames == null || filenames.Length < 1)
                {
                    return;
                }

                this.txtFilename.Text = filenames[0];
            }, initialDir);
        }

        private void OnClickedFindKeyFile(object sender, EventArgs args)
        {
            string initialDir = null;

            if (!string.IsNullOrEmpty(this.txtKeyfile.Text))
            {
                initialDir = Path.GetDirectoryName(this.txtKeyfile.Text);
            }

            // Same pattern as the database browse, but the all-files filter is offered instead of
            // the kdbx extension.
            UIManager.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, false, filenames =>
            {
                if (filenames == null || filenames.Length < 1)
                {
                    return;
                }

                this.txtKeyfile.Text = filenames[0];
            }, initialDir);
        }

        /// <summary>
        /// Re-running SetControlStates swaps the browse and server-credential buttons whenever the
        /// check button changes.
        /// </summary>
        private void OnToggledOpenFromURL(object sender, EventArgs args)
        {
            this.SetControlStates();
        }
    }
}
