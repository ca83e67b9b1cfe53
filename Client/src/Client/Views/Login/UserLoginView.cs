/*
 * Modal dialog that collects a username, a password and an optional domain. The constructor loads
 * the layout, translates it, adds the connection name to the title, and wraps the password entry
 * and its toggle button in a PasswordEntry. The properties read and write the widgets directly,
 * and setters turn null into an empty string. OnTextChange enables OK only when both username and
 * password are filled in.
 */
using System;
using Client.Helpers;
using Client.Views.Controls;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;
using Button = Gtk.Button;

namespace Client.Views.Login;

public class UserLoginView : BaseModalDialog
{
    [UI]
    private readonly Entry txtDomain;

    [UI]
    private readonly Entry txtUsername;

    [UI]
    private readonly Label lblDomain = null;

    [UI]
    private readonly Label lblTitle = null;

    [UI]
    private readonly Image imgTitle = null;
    
    [UI]
    private readonly Button butOk;
    
    private readonly PasswordEntry txtPassword;

    public UserLoginView(string connectionName = null) : this(connectionName, BuilderHelper.CreateBuilder())
    {
    }

    private UserLoginView(string connectionName, Gtk.Builder builder) : base(builder.GetRawOwnedObject("UserLoginView"))
    {
        builder.Autoconnect(this);

        this.Translate();

        if (!string.IsNullOrEmpty(connectionName))
        {
            // For example, the connection name "Server1" appends " - Server1" to the translated
            // title.
            Title += " - " + connectionName;
        }

        _ = new PasswordVisibilityButton(builder.GetRawOwnedObject("butTogglePasswordVisibility"));

        // PasswordEntry is given the toggle button, and the Password property reads and writes
        // through it.
        txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), builder.GetObject("butTogglePasswordVisibility") as Button);
    }

    public string WindowTitle
    {
        get => lblTitle.Text;
        set => lblTitle.Text = value;
    }

    public Pixbuf Image
    {
        get => imgTitle.Pixbuf;
        set => imgTitle.Pixbuf = value;
    }

    public string Username
    {
        get => txtUsername.Text;
        set => txtUsername.Text = value ?? string.Empty;
    }

    public string Password
    {
        get => txtPassword.Password;
        set => txtPassword.Password = value ?? string.Empty;
    }

    public string Domain
    {
        get => txtDomain.Text;
        set => txtDomain.Text = value ?? string.Empty;
    }

    public bool IsDomainVisible
    {
        get => txtDomain.Visible; 
        set
        {
            // The label is hidden along with the entry, so no empty domain row remains.
            txtDomain.Visible = value;
            lblDomain.Visible = value;
        }
    }

    public void OnTextChange(object sender, EventArgs args)
    {
        // The domain is not required, so an empty domain still enables OK.
        butOk.Sensitive = !string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password);
    }
}
