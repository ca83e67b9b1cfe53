/*
 * Drives a Gtk editor for a Google Drive connection data source, loading its name, filename,
 * username, master key settings and refresh token into widgets and writing them back on Save. The
 * refreshToken field is the validation state: the validate handler obtains it through
 * GoogleDriveManager, the clear handler nulls it, and SetControlStates uses it to pick the visible
 * button, the status text and whether restricted access may still be changed.
 */
using System;

using Gtk;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

using Client.Helpers;
using Client.Views.Controls;

namespace Client.Views.DataSources;

public class GoogleDriveConnectionView : BgalvoTecSourceView
{
    [Builder.Object] private readonly Button butValidateGoogleDrive = null;
    [Builder.Object] private readonly Button butClearValidation = null;
    [Builder.Object] private readonly CheckButton chkAlwaysAskMasterKey = null;
    [Builder.Object] private readonly CheckButton chkRestrictedGoogleDriveAccess = null;
    [Builder.Object] private readonly Entry txtName = null;
    [Builder.Object] private readonly Entry txtGoogleUsername = null;
    [Builder.Object] private readonly Entry txtFilename = null;
    [Builder.Object] private readonly Image imgGeneral = null;
    [Builder.Object] private readonly Label lblAccountStatus = null;
    [Builder.Object] private readonly Label lblMasterKey = null;

    private readonly PasswordEntry txtMasterKey = null;
    private string refreshToken;

    public GoogleDriveConnectionView(BaseConnectionDataSource dataSource, bool isReadOnly) : base(dataSource)
    {
        // Returns before any widget is filled, and here, unlike the master key entry, nothing else
        // is set up.
        if (this.ConnectionDataSource == null)
        {
            return;
        }

        this.Translate();

        if (isReadOnly)
        {
            this.SetReadOnly();
        }

        // Must exist before LoadDataSource, which sets its password and sensitivity.
        this.txtMasterKey = new PasswordEntry(this.Builder.GetRawOwnedObject("txtMasterKey"));

        this.LoadDataSource(dataSource);
    }

    public override DataSourceType DataSourceType => DataSourceType.GoogleDrive;

    #region BgalvoTecSourceView

    public override void Save()
    {
        base.Save();

        if (this.ConnectionDataSource is not GoogleDriveConnectionDataSource ds)
        {
            return;
        }

        // General
        ds.Name = this.txtName.Text;
        ds.Filename = this.txtFilename.Text;
        // Writes the view's token, so a token nulled by clearing is stored as null only when the
        // user saves.
        ds.GoogleDriveConnection.RefreshToken = this.refreshToken;
        ds.Username = this.txtGoogleUsername.Text;
        ds.PromptForMasterKeyPassword = this.chkAlwaysAskMasterKey.Active;
        // The typed password is saved only when prompting for the master key is off; otherwise an
        // empty one is stored.
        ds.MasterKeyPassword = !this.chkAlwaysAskMasterKey.Active ? this.txtMasterKey.Password : string.Empty;
        ds.RestrictApplicationData = this.chkRestrictedGoogleDriveAccess.Active;
    }

    public override bool ValidateDataSource()
    {
        if (string.IsNullOrWhiteSpace(this.txtName.Text))
        {
            UIManager.ShowErrorMessage(MsgResources.TheDataSourceNameIsRequired);
            return false;
        }

        if (string.IsNullOrEmpty(this.txtFilename.Text))
        {
            UIManager.ShowErrorMessage(MsgResources.TheDataSourceFilenameIsRequired);
            return false;
        }

        return true;
    }

    #endregion

    #region Methods

    private void LoadDataSource(BaseConnectionDataSource connectionDataSource)
    {
        this.ConnectionDataSource = connectionDataSource;

        this.imgGeneral.Pixbuf = ImageResources.GetSectionImage(SvgNames.GoogleDrive).ToPixbuf();

        if (this.ConnectionDataSource is GoogleDriveConnectionDataSource ds)
        {
            this.refreshToken = ds.GoogleDriveConnection.RefreshToken;
            this.txtName.Text = ds.Name;
            this.txtFilename.Text = ds.Filename;
            this.txtGoogleUsername.Text = ds.Username;
            this.chkAlwaysAskMasterKey.Active = ds.PromptForMasterKeyPassword;
            this.txtMasterKey.Password = ds.MasterKeyPassword;
            this.chkRestrictedGoogleDriveAccess.Active = ds.RestrictApplicationData;
        }
        else // For Display Phase
        {
            this.txtName.Text = string.Empty;
            this.txtFilename.Text = string.Empty;
            this.txtGoogleUsername.Text = string.Empty;
            // With no Google Drive source, prompting starts on and restricted access off.
            this.chkAlwaysAskMasterKey.Active = true;
            this.txtMasterKey.Password = string.Empty;
            this.chkRestrictedGoogleDriveAccess.Active = false;
        }

        this.SetControlStates();
    }

    private void SetControlStates()
    {
        this.butClearValidation.Visible = !string.IsNullOrEmpty(this.refreshToken);
        this.butValidateGoogleDrive.Visible = string.IsNullOrEmpty(this.refreshToken);

        this.lblAccountStatus.Text = string.IsNullOrEmpty(this.refreshToken) ? MsgResources.TheAccountNotValidatedYet : string.Format(MsgResources.TheAccountHasBeenValidatedShouldWorkProperly, this.txtGoogleUsername.Text);

        this.txtMasterKey.Sensitive = !this.chkAlwaysAskMasterKey.Active;
        this.lblMasterKey.Sensitive = !this.chkAlwaysAskMasterKey.Active;

        // Restricted access can be changed only while no token is held, so switching it requires
        // clearing validation first.
        this.chkRestrictedGoogleDriveAccess.Sensitive = string.IsNullOrEmpty(this.refreshToken);
    }

    #endregion

    #region Events

    private void OnAlwaysAskMasterKey(object sender, EventArgs args)
    {
        this.SetControlStates();
    }

    private void OnClearValidation(object sender, EventArgs args)
    {
        // Only the view's token is cleared; the data source keeps its token until Save overwrites
        // it.
        this.refreshToken = null;
        this.SetControlStates();
    }

    private void OnValidateGoogleDrive(object sender, EventArgs args)
    {
        if (this.ConnectionDataSource is GoogleDriveConnectionDataSource ds && ds.GoogleDriveConnection != null)
        {
            // The restricted connection is set up before its ClientID and ClientSecret are read on
            // the next call, so validation uses the restricted credentials; when unchecked, the
            // stored RestrictApplicationData value is passed unchanged.
            if (this.chkRestrictedGoogleDriveAccess.Active)
            {
                ds.InitializeRestrictedGoogleDriveConnection();
                ds.RestrictApplicationData = true;
            }

            // The returned token becomes the validation state; if the source is not Google Drive
            // or has no connection, only the control states are refreshed.
            this.refreshToken = GoogleDriveManager.ValidateGoogleDriveAccount(this.Engine, ds.GoogleDriveConnection.ClientID, ds.GoogleDriveConnection.ClientSecret, ds.RestrictApplicationData, ds);
        }

        this.SetControlStates();
    }

    private void OnRestrictDriveAccess(object sender, EventArgs args)
    {
        this.SetControlStates();
    }

    #endregion
}
