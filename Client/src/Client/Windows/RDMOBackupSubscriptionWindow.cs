using System;
using Client.Helpers;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Enum=System.Enum;
using Daldevel.RemoteDesktopManager;

namespace Client.Windows;

public class RDMOBackupSubscriptionWindow : BaseModalDialog
{
    #region Private Constants

    private const int COMBOBOX_COLUMN_VALUE = 1;

    #endregion
    
    #region Private Fields

    [Builder.Object] private readonly Button butLogout;
    [Builder.Object] private readonly Button butLogin;
    [Builder.Object] private readonly LinkButton lnkCreateAccount;
    [Builder.Object] private readonly Label lblAccount;
    [Builder.Object] private readonly Image imgCloudCheck;
    [Builder.Object] private readonly Entry txtBackupName;
    [Builder.Object] private readonly Button butSelectBackupName;
    [Builder.Object] private readonly Image imgSettingsCheck;
    [Builder.Object] private readonly Label lblExportFileVersion;
    [Builder.Object] private readonly ComboBox cbExportFileVersion;

    #endregion
    
    #region Constructors

    public RDMOBackupSubscriptionWindow() : this(BuilderHelper.CreateBuilder())
    {
    }

    private RDMOBackupSubscriptionWindow(Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);

        lnkCreateAccount.Uri = "https://cloud.example/account/create";
        // Starts from the saved backup name; nothing is saved until OK.
        txtBackupName.Text = ConnectionManager.DataSource.OnlineBackupDataSourceName;

        // The predicate marks the LATEST entry as the one selected at first.
        EnumHelper.PopulateLocalized<RDMExportVersion>(cbExportFileVersion, (value) =>
        {
            return value == RDMExportVersion.LATEST;
        });

        SetControlStates();
    }

    #endregion
    
    #region Private Properties
    
    private RDMExportVersion CurrentExportFileVersion
    {
        get
        {
            if (cbExportFileVersion.GetActiveIter(out var iter))
                return (RDMExportVersion) cbExportFileVersion.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);

            // With no active row the latest format is used.
            return RDMExportVersion.LATEST;
        }
    }

    #endregion

    #region Private Methods

    private void SetControlStates()
    {
        // Login and the create-account link show only while logged out; logout shows only while
        // logged in.
        butLogin.Visible = lnkCreateAccount.Visible = !RDMOManager.IsLogged;
        butLogout.Visible = !butLogin.Visible;
        lblAccount.Visible = RDMOManager.IsLogged;

        lblAccount.Text = RDMOManager.LoggedUserName ?? string.Empty;
        imgCloudCheck.Pixbuf = (Gdk.Pixbuf) (RDMOManager.IsLogged ? ImageResources.StatusSuccessSmall : ImageResources.StatusFailSmall);

        // Picking a backup needs a live login and a subscription that has not expired.
        butSelectBackupName.Sensitive = RDMOManager.IsLogged && !BackupManager.IsExpired;
        imgSettingsCheck.Pixbuf = (Gdk.Pixbuf) (!string.IsNullOrEmpty(txtBackupName.Text) ? ImageResources.StatusSuccessSmall : ImageResources.StatusFailSmall);
    }
    
    private void OnLogin(object sender, EventArgs args)
    {
        // A failed or cancelled login leaves the controls as they were.
        if (!RDMOManager.Login(true, false))
            return;
        
        SetControlStates();
    }

    private void OnLogout(object sender, EventArgs args)
    {
        RDMOManager.Logout(true);
        SetControlStates();
    }

    private void OnSelectName(object sender, EventArgs args)
    {
        var window = new SelectRDMOBackupDataSourceWindow();
        try
        {
            // A failed source load or any answer other than OK keeps the current name; the window
            // is destroyed on every path.
            if (!window.LoadDataSources() || window.Run() != (int) ResponseType.Ok)
                return;
            
            txtBackupName.Text = window.SelectedDataSource;
        }
        finally
        {
            window.Destroy();
        }

        SetControlStates();
    }

    private void OnCreateAccount(object sender, ActivateLinkArgs args)
    {
        ActionManager.CreateRDMOAccount();
    }
    
    private void OnOk(object sender, EventArgs args)
    {
        ConnectionManager.DataSource.OnlineBackupDataSourceName = txtBackupName.Text;
        ConnectionManager.DataSource.BackupFileVersion = CurrentExportFileVersion;

        // A connection type is set only when a name is given and none was chosen before, so an
        // existing choice is kept.
        if (!string.IsNullOrEmpty(ConnectionManager.DataSource.OnlineBackupDataSourceName) && ConnectionManager.DataSource.BackupConnectionType == BackupConnectionType.None)
            ConnectionManager.DataSource.BackupConnectionType = BackupManager.OnlineBackupDescriptor.BackupConnectionType;
            
        // Options are saved before the dialog answers, so callers see the stored values.
        OptionManager.SaveOptions();
        Respond(ResponseType.Ok);
        Hide();
    }
    
    #endregion
}
