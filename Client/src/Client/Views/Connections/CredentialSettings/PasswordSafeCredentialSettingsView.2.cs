/*
 * Edits a connection's link to one entry in a psafe3 password database. It covers the database
 * path, the entry's group and title, a hidden entry uuid and the prompt-for-credential flag. The
 * constructor copies these from Connection.Credentials into the form, and SaveInConnection copies
 * them back. The uuid has no widget and is kept in a field between the two. OnBrowseGroup sets the
 * uuid by letting the user pick an entry and then fills in the group and title from the database
 * file.
 */
using System.IO;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using ConnectionEditMode = Daldevel.RemoteDesktopManager.ConnectionEditMode;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(PasswordSafeCredentialResolverConnectionTypeDescriptor))]
    public partial class PasswordSafeCredentialSettingsView : BaseConnectionSettingsView
    {
        #region Variables

        [Builder.Object] private readonly Entry txtDatabase = null;
		[Builder.Object] private readonly Entry txtGroup = null;
        [Builder.Object] private readonly Entry txtTitle = null;
		[Builder.Object] private readonly CheckButton chkPromptList = null;
        [Builder.Object] private readonly SizeGroup sgPromptList = null;

        /// <summary>
        /// Id of the chosen database entry. It is set by LoadSettings and OnBrowseGroup and written
        /// out unchanged by SaveInConnection.
        /// </summary>
        private string uuid = null;
        #endregion

        #region Constructors

        public PasswordSafeCredentialSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
		{
			LoadSettings();
        }

        #endregion

        #region Inherited Methods

	    public override bool SaveInConnection(Connection connectionToSave)
		{
			connectionToSave.Credentials.PasswordSafeDatabase = this.txtDatabase.Text;
			connectionToSave.Credentials.PasswordSafeUuid = this.uuid;
			connectionToSave.Credentials.PasswordSafeGroup = this.txtGroup.Text;
			connectionToSave.Credentials.PasswordSafeTitle = this.txtTitle.Text;
			connectionToSave.Credentials.PromptForCredential = this.chkPromptList.Active;

            return true;
        }

        #endregion

        #region Private Methods

        private void LoadSettings()
	    {
			this.txtDatabase.Text = Connection.Credentials.PasswordSafeDatabase;
            this.uuid = Connection.Credentials.PasswordSafeUuid;
            this.txtGroup.Text = Connection.Credentials.PasswordSafeGroup;
	        this.txtTitle.Text = Connection.Credentials.PasswordSafeTitle;
            this.chkPromptList.Active = Connection.Credentials.PromptForCredential;
		}

        #endregion

        #region UI Handlers

        private void OnBrowseDatabase(object sender, System.EventArgs args)
	    {
            // Offers only files with the psafe3 extension. When a choice is made, only the first
            // returned name is used, and a null or empty result leaves the path as it was.
            UIManager.ShowOpenPanel(new[] { "psafe3" }, false, (filenames) =>
            {
                if (filenames.IsNullOrEmpty())
                {
                    return;
                }
                this.txtDatabase.Text = filenames[0]; });
        }

	    private void OnBrowseGroup(object sender, System.EventArgs args)
	    {
	        // Entries can be listed only from an existing file, so a missing database shows an
	        // error and stops here.
	        if (!File.Exists(this.txtDatabase.Text))
	        {
	            UIService.ShowErrorMessage(MsgResources.TheDatabaseDoesNotExist);
	            return;
	        }

	        // Stops without opening the picker when Save returns false.
	        if (!Save())
	        {
	            return;
	        }

            // The picker gets a clone of the connection's credentials, not the object itself.
            var newEntry = UIService.SelectPasswordSafeEntry(Connection.Credentials.Clone());

	        if (newEntry.Canceled)
	        {
	            return;
	        }

	        var passwordSafeReader = new PasswordSafeReader(this.txtDatabase.Text);
	        // The picked entry's id comes back in the dynamic parameter's value. The title and
	        // group shown are then read from the database for that id.
	        this.uuid = newEntry.CredentialDynamicParameter.Value;
            this.txtTitle.Text = passwordSafeReader.GetTitle(this.uuid);
            this.txtGroup.Text = passwordSafeReader.GetGroup(this.uuid);
	    }

	    private void OnHelp(object sender, System.EventArgs args)
	    {
	        TrackingService.OpenUrl("http://pwsafe.org/");
	    }

        private void OnPromptWithListToggle(object sender, System.EventArgs args)
        {
            // Each widget in the size group is disabled while the prompt checkbox is checked and
            // enabled again when it is cleared.
            this.sgPromptList.Widgets.ForEach(widget => widget.Sensitive = !this.chkPromptList.Active);
        }
        #endregion
    }
}
