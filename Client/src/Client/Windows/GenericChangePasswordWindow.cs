/*
 * Asks the user to type a new password twice and, when both entries match, stores it in Password
 * and answers Ok. The caller may pass an icon and a title; missing ones fall back to the large
 * credentials ribbon image and the change-password caption.
 */
using System;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows;

public class GenericChangePasswordWindow : BaseModalDialog
{
    [Builder.Object]
    private readonly Image imgDialog;
    [Builder.Object]
    private readonly Label lblTitle;
    private readonly PasswordEntry txtPassword;
    private readonly PasswordEntry txtConfirmPassword;

    public GenericChangePasswordWindow(Daldevel.Drawing.Image image = null, string title = null) : this(image, title, BuilderHelper.CreateBuilder())
    {
    }

    private GenericChangePasswordWindow(Daldevel.Drawing.Image image, string title, Builder builder) :
        base(builder.GetRawOwnedObject(nameof(GenericChangePasswordWindow)))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);
        
        // Only the first entry gets the reveal button; the confirmation entry has none.
        var butReveal = new PasswordVisibilityButton(builder.GetRawOwnedObject("butRevealPassword"));
        txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), butReveal);
        txtConfirmPassword = new PasswordEntry(builder.GetRawOwnedObject("txtConfirmPassword"));

        image ??= ImageResources.RibbonCredentialsLarge;
        title ??= UIResources.gbChangePassword;
        
        imgDialog.Pixbuf = image.ToPixbuf();
        lblTitle.Text = title;
    }

    /// <summary>
    /// Plain equality of the two entries, so two empty entries also pass.
    /// </summary>
    private bool ValidatePassword()
    {
        return txtPassword.Password == txtConfirmPassword.Password;
    }

    public string Password { get; set; }

    /// <summary>
    /// On a mismatch the error is shown and the dialog stays open with Password unchanged.
    /// </summary>
    private void OnOk(object sender, EventArgs args)
    {
        if (!ValidatePassword())
        {
            UIManager.ShowErrorMessage(MsgResources.ThePasswordsMustMatch);
            return;
        }

        Password = txtPassword.Password;
        Respond(ResponseType.Ok);
        Hide();
    }
}
