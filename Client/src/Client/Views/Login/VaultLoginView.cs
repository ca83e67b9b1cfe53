/*
 * Modal dialog that asks for a vault's password and shows the vault's name and image. The
 * constructor loads the layout and fills in the name and the image converted to a Pixbuf. It also
 * wraps the password entry and its visibility toggle. Password is copied from the entry only on
 * OK; on cancel it is set to an empty string.
 */
using System;
using Client.Helpers;
using Client.Views.Controls;
using Client.Windows;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Login;

public class VaultLoginView : BaseModalDialog
{
    [UI]
    private readonly Entry txtVault = null;

    [UI]
    private readonly Gtk.Image imgVault = null;

    private readonly PasswordEntry txtPassword;

    public VaultLoginView(string vaultName, Daldevel.Drawing.Image vaultImage) : this(vaultName, vaultImage, BuilderHelper.CreateBuilder())
    {
    }

    private VaultLoginView(string vaultName, Daldevel.Drawing.Image vaultImage, Gtk.Builder builder) : base(builder.GetRawOwnedObject("VaultLoginView"))
    {
        builder.Autoconnect(this);

        this.Translate();
        
        txtVault.Text = vaultName;
        // vaultImage is dereferenced here, so a null image throws.
        imgVault.Pixbuf = vaultImage.ToPixbuf();
        
        _ = new PasswordVisibilityButton(builder.GetRawOwnedObject("butTogglePasswordVisibility"));

        txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), builder.GetObject("butTogglePasswordVisibility") as Button);
    }

    public string Password { get; private set; }

    private void OnCancel(object sender, EventArgs args)
    {
        // A cancelled dialog returns an empty password rather than whatever was typed.
        Password = string.Empty;
        Respond(ResponseType.Cancel);
        Hide();
    }

    private void OnOk(object sender, EventArgs args)
    {
        Password = txtPassword.Password;
        Respond(ResponseType.Ok);
        Hide();
    }
}
