/*
 * Lock screen that shows the application icon and a password entry. OnVerifyPassword takes the
 * entry's text and clears the entry. When LockService.EnsureApplicationUnlocked accepts the text,
 * it unlocks the UI and restores the other windows. Any exception goes to
 * LogManager.HandleException and is not passed on.
 */
using Client.Helpers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using Gtk;
using System;
using Builder = Gtk.Builder;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views;

public class LockedScreenView : EventBox
{
    [Builder.Object] private readonly Image imgApplication;
    [Builder.Object] private readonly Entry txtPassword;

    public LockedScreenView() : this(BuilderHelper.CreateBuilder())
    {
    }

    private LockedScreenView(Builder builder) : base(builder.GetRawOwnedObject(nameof(LockedScreenView)))
    {
        builder.Autoconnect(this);
        this.Translate();
        var appPixBuff = Pixbuf.LoadFromResource(ResourceHelper.GetFullResourceNameFromQualifiedName("Resources.Images.icon.png"));
        // The embedded icon is scaled to 128 by 128 pixels.
        imgApplication.Pixbuf = appPixBuff.ScaleSimple(128, 128, InterpType.Bilinear);

        // When the application password cannot be used for locking, the entry is hidden and a
        // button press anywhere on the box triggers the unlock attempt.
        if (!LockService.CanLockWithApplicationPassword)
        {
            txtPassword.Visible = false;
            ButtonPressEvent += OnVerifyPassword;
        }
    }

    private void OnVerifyPassword(object sender, EventArgs args)
    {
        var password = txtPassword.Text;
        // The entry is cleared before the check, so the typed text does not stay in it whether or
        // not unlocking succeeds.
        txtPassword.Text = string.Empty;

        try
        {
            if (LockService.EnsureApplicationUnlocked(password, false))
            {
                UIService.UnlockUI();
                UIManager.RestoreOtherWindows();
            }
        }
        catch (Exception ex)
        {
            LogManager.HandleException(ex);
        }
    }
}
