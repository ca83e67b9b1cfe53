/*
 * Modal dialog that asks for SQL Server database credentials. The public constructor loads the
 * layout through the private one, then stores the given values and calls SetControlStates to copy
 * them into the entries and choose the logo and title. OnOk copies the entries back into UserName,
 * Password and database, and OnCancel sets Cancel. Callers read these properties once the dialog
 * has responded and hidden itself.
 */
using System;
using Client.Helpers;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using Pixbuf = Gdk.Pixbuf;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Login;

public class SQLServerLoginView : BaseModalDialog
{
    [UI]
    private readonly Button butGoOffline;

    [UI]
    private readonly Button butOk;

    [UI]
    private readonly Image imgLogo;

    [UI]
    private readonly Image imgShowPassword;

    [UI]
    private readonly Label lblTitle;

    [UI]
    private readonly Entry txtUsername;

    [UI]
    private readonly Entry txtPassword;

    [UI]
    private readonly Entry txtDatabase;

    private bool showGoOffline;

    public SQLServerLoginView(string userName, bool userNameEditable, string database, string domain, bool integratedSecurity, bool isOfflinePrompt, bool isUnlockMode, bool rememberCredentialsVisible) :
        this(BuilderHelper.CreateBuilder())
    {
        RememberCredentials = rememberCredentialsVisible;
        UserName = userName;
        UserNameEditable = userNameEditable;
        this.database = database;
        Domain = domain;
        this.integratedSecurity = integratedSecurity;
        IsOfflinePrompt = isOfflinePrompt;
        this.isUnlockMode = isUnlockMode;
        
        // Must come after the assignments above, because it reads these properties into the
        // widgets.
        SetControlStates();
    }

    private SQLServerLoginView(Gtk.Builder builder) : base(builder.GetRawOwnedObject("SQLServerLoginView"))
    {
        // Binds the [UI] fields to the builder objects of the same name, so the entries cannot be
        // used before this call.
        builder.Autoconnect(this);

        this.Translate();
    }

    private bool CanChangeUser { get; set; }

    private bool UserNameEditable { get; set; }

    private bool integratedSecurity { get; set; }

    private bool isUnlockMode { get; set; }

    private bool IsOfflinePrompt { get; set; }

    public bool Cancel { get; private set; }

    public string Domain { get; private set; }

    public string database { get; private set; }

    public string Password { get; private set; }

    public bool RememberCredentials { get; private set; }

    public string UserName { get; private set; }

    private void SetControlStates()
    {
        txtUsername.Text = UserName;
        txtDatabase.Text = database;
        txtPassword.Text = Password;
        // An entry stays editable only when no value was supplied. For example, a preset user name
        // "sa" locks the username entry, while an empty database leaves that entry open. The
        // constructor never assigns Password, so the password entry stays editable.
        txtUsername.Sensitive = string.IsNullOrEmpty(UserName);
        txtDatabase.Sensitive = string.IsNullOrEmpty(database);
        txtPassword.Sensitive = string.IsNullOrEmpty(Password);
        imgLogo.Pixbuf = IsOfflinePrompt
            ? ImageResources.GetSvgLargeImage(SvgNames.GoOffline, ImagePaletteType.OfflineSecurity)
            : ImageResources.GetSvgLargeImage(SvgNames.DPS, ImagePaletteType.DarkBlue);
        lblTitle.Text = IsOfflinePrompt ? UIResources.gbOfflineSecurity : UIResources.lblLogin;
        // These assignments replace the logo and title set just above, so outside offline mode the
        // dialog shows the SQL Server image and the database login title.
        imgLogo.Pixbuf = IsOfflinePrompt
            ? ImageResources.GetSvgLargeImage(SvgNames.GoOffline, ImagePaletteType.OfflineSecurity)
            : ImageResources.GetSvgLargeImage(SvgNames.SQLServer, ImagePaletteType.DarkBlue);
        lblTitle.Text = IsOfflinePrompt ? UIResources.gbOfflineSecurity : UIResources.gbDatabaseLogin;
        Title = IsOfflinePrompt ? UIResources.gbOfflineSecurity : UIResources.gbDatabaseLogin;
    }

    private void OnCancel(object sender, EventArgs args)
    {
        // Cancel lets callers tell a cancel from an OK after the dialog is hidden.
        Cancel = true;
        Respond(ResponseType.Cancel);
        Hide();
    }

    private void OnOk(object sender, EventArgs args)
    {
        // Values are read back from the entries only on OK; after a cancel the properties keep the
        // values from the constructor.
        UserName = txtUsername.Text;
        Password = txtPassword.Text;
        database = txtDatabase.Text;
        Cancel = false;

        Respond(ResponseType.Ok);
        Hide();
    }
}
