/*
 * Asks for an account password during a login's PasswordStep. The dialog is loaded from a builder
 * object named after the class. Its OK handler awaits PasswordStep.VerifyPassword with the typed
 * password, and on success answers Ok and hides the dialog.
 */
using System;
using Client.Helpers;

namespace Client.Windows;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using KeeperSecurity.Authentication;
using KeeperSecurity.Authentication.Sync;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;

public class KeeperPasswordWindow : BaseModalDialog
{
    [Builder.ObjectAttribute] private readonly Image  imgTitle;
    [Builder.ObjectAttribute] private readonly Label  lblInvalidCode;
    [Builder.ObjectAttribute] private readonly Client.Views.Controls.PasswordEntry txtPassword;
    [Builder.ObjectAttribute] private readonly Button butOk;

    private PasswordStep passwordStep;

    public KeeperPasswordWindow(ConnectionEngine engine, PasswordStep passwordStep)
        : this(engine, passwordStep, BuilderHelper.CreateBuilder())
    {
    }

    /// <summary>
    /// The private constructor takes the builder so that one instance feeds both the base dialog
    /// and Autoconnect, which fills the Builder.Object fields.
    /// </summary>
    private KeeperPasswordWindow(ConnectionEngine engine, PasswordStep passwordStep, Builder builder) : base(builder.GetRawOwnedObject(nameof(KeeperPasswordWindow)))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);

        this.passwordStep = passwordStep;

        imgTitle.Pixbuf = ImageResources.GetSvgLargeImage("RDM").ToPixbuf();

        // Focus starts in the password field so the user can type at once.
        txtPassword.GrabFocus();
    }

    /// <summary>
    /// async void because it is an event handler; the catch blocks below keep verification errors
    /// inside it.
    /// </summary>
    private async void OnOk(object sender, EventArgs args)
    {
        try
        {
            await passwordStep.VerifyPassword(txtPassword.Password);

            Respond(ResponseType.Ok);
            Hide();
        }
        catch (KeeperApiException)
        {
            // A rejected password keeps the dialog open and shows the error label. Other errors
            // are logged and shown, and the dialog stays open.
            lblInvalidCode.Visible = true;
        }
        catch (Exception exception)
        {
            LogManager.LogSilentError(exception);
            UIManager.ShowErrorMessage(exception.Message);
        }
    }
}
