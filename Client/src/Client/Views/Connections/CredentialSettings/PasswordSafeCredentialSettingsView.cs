/*
 * Edits a connection's settings for credentials read from a password database file. LoadSettings
 * copies the file path, entry identifier, group, title and prompt flag from the connection into
 * the fields, and SaveInConnection copies them back. The identifier has no widget; it is held in
 * uuid and changes only when an entry is picked through the group browser, which then reads the
 * title and group for it from the file.
 */
using System;
using System.IO;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

using Gtk;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(PasswordSafeCredentialResolverConnectionTypeDescriptor))]
    public class PasswordSafeCredentialSettingsView : BaseConnectionSettingsView
    {
        #region UI
        [Builder.Object] private readonly Entry txtDatabase = null;
        [Builder.Object] private readonly Entry txtGroup = null;
        [Builder.Object] private readonly Entry txtTitle = null;
        [Builder.Object] private readonly CheckButton chkPromptList = null;
        [Builder.Object] private readonly SizeGroup sgPromptList = null;
        #endregion UI

        /// <summary>
        /// Entry identifier loaded from the connection; replaced in OnBrowseGroup and written back
        /// on save.
        /// </summary>
        private string uuid;
        
        public PasswordSafeCredentialSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode)
            : base(engine, connection, connectionEditMode)
        {
            this.LoadSettings();
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            connectionToSave.Credentials.PasswordSafeDatabase = this.txtDatabase.Text;
            connectionToSave.Credentials.PasswordSafeUuid = this.uuid;
            connectionToSave.Credentials.PasswordSafeGroup = this.txtGroup.Text;
            connectionToSave.Credentials.PasswordSafeTitle = this.txtTitle.Text;
            connectionToSave.Credentials.PromptForCredential = this.chkPromptList.Active;
            return true;
        }

        private void LoadSettings()
        {
            this.txtDatabase.Text = Connection.Credentials.PasswordSafeDatabase;
            this.uuid = Connection.Credentials.PasswordSafeUuid;
            this.txtGroup.Text = Connection.Credentials.PasswordSafeGroup;
            this.txtTitle.Text = Connection.Credentials.PasswordSafeTitle;
            this.chkPromptList.Active = Connection.Credentials.PromptForCredential;
        }

        #region Events
        private void OnBrowseDatabase(object sender, EventArgs args)
        {
            // The callback keeps the first chosen path; a null or empty result leaves the field
            // unchanged.
            UIManager.ShowOpenPanel(new[] { "psafe3" }, false, delegate (string[] filenames)
            {
                if (ArrayUtils.IsNullOrEmpty(filenames))
                {
                    return;
                }
                this.txtDatabase.Text = filenames[0];
            });
        }

        private void OnBrowseGroup(object sender, EventArgs args)
        {
            // Stops with an error message when the path is not an existing file, before anything
            // is saved or the picker opens.
            if (!File.Exists(this.txtDatabase.Text))
            {
                UIService.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheDatabaseDoesNotExist);
                return;
            }

            // Save runs before the picker opens, and a false result ends the browse.
            if (!Save())
            {
                return;
            }

            var dialog = UIService.SelectPasswordSafeEntry(Engine, Connection.Credentials.Clone());
            if (dialog.Canceled)
            {
                return;
            }

            // After a pick, the chosen value becomes uuid, and the reader looks up the title and
            // group for it in the file named in txtDatabase.
            var psr = new PasswordSafeReader(this.txtDatabase.Text);
            this.uuid = dialog.CredentialDynamicParameter.Value;
            this.txtTitle.Text = psr.GetTitle(this.uuid);
            this.txtGroup.Text = psr.GetGroup(this.uuid);
        }

        private void OnHelp(object sender, EventArgs args)
        {
            TrackingService.OpenUrl("http://pwsafe.org/");
        }

        private void OnPromptWithListToggle(object sender, EventArgs args)
        {
            // Each widget in the size group is enabled only while the prompt check box is off.
            this.sgPromptList.Widgets.ForEach(widget => widget.Sensitive = !this.chkPromptList.Active);
        }
        #endregion Events
    }
}
