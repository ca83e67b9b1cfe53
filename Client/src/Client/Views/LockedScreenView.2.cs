/*
 * Shows the application icon and a password entry over a locked UI, and unlocks it when
 * LockService accepts the password.
 */
using System;
using Client.Helpers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using GLib;
using Gtk;

namespace Client.Views
{
    public class LockedScreenView : EventBox
    {
        public LockedScreenView() : this(BuilderHelper.CreateBuilder())
        {
        }

        LockedScreenView(Builder builder) : base(builder.GetRawOwnedObject("LockedScreenView"))
        {
            builder.Autoconnect(this);
            this.Translate();

            var pix = Pixbuf.LoadFromResource(ResourceHelper.GetFullResourceNameFromQualifiedName("Resources.Images.icon.icns"));

            imgApplication.Pixbuf = pix.ScaleSimple(128, 128, InterpType.Bilinear);

            // When the application password cannot be used to lock, the entry is hidden and any
            // mouse button press on the view starts the unlock check.
            if (!LockService.CanLockWithApplicationPassword)
            {
                txtPassword.Visible = false;
                ButtonPressEvent += OnVerifyPassword;
            }
        }

        /// <summary>
        /// Reads the entry and clears it before the check, so the typed text is not kept; on
        /// success the UI is unlocked and the other windows are restored, and any exception is
        /// logged instead of escaping the handler.
        /// </summary>
        private void OnVerifyPassword(object sender, EventArgs args)
        {
            var password = txtPassword.Text;
            txtPassword.Text = string.Empty;

            try
            {
                if (LockService.EnsureApplicationUnlocked(password, false))
                {
                    UIService.UnlockUI();
                    UIManager.RestoreOtherWindows();
                }
            }
            catch (Exception exception)
            {
                LogManager.HandleException(exception);
            }
        }

        [Builder.Object] private readonly Image imgApplication;
        [Builder.Object] private readonly Entry txtPassword;
    }
}
