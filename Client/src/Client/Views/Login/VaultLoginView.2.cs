/*
 * Modal dialog asking for the password of a named vault, shown with the vault's image. OK copies
 * the password entry into Password and responds Ok. Cancel sets Password to empty and responds
 * Cancel, so callers can tell the two apart by the response rather than by the value.
 */
using System;
using Client.Windows;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using Gtk;
using Client.Views.Controls;

namespace Client.Views.Login
{
	public class VaultLoginView : BaseModalDialog
	{
		[Builder.Object] readonly Entry txtVault;
        [Builder.Object] readonly Gtk.Image imgVault;

        readonly PasswordEntry txtPassword;

		public VaultLoginView(string vaultName, Daldevel.Drawing.Image vaultImage) : this(vaultName, vaultImage, Helpers.BuilderHelper.CreateBuilder())
		{ }

		VaultLoginView(string vaultName, Daldevel.Drawing.Image vaultImage, Builder builder) : base(builder.GetRawOwnedObject("VaultLoginView"))
		{
			builder.Autoconnect(this);
            Helpers.BuilderHelper.Translate(this);
			// The vault name is displayed in an entry loaded from the builder definition.
			txtVault.Text = vaultName;
			imgVault.Pixbuf = vaultImage.ToPixbuf();

			var passwordVisibilityButton = new PasswordVisibilityButton(builder.GetRawOwnedObject("butTogglePasswordVisibility"));
			txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), builder.GetObject("butTogglePasswordVisibility") as Button);
		}

		public string Password { get; private set; }

		void OnCancel(object sender, EventArgs args)
		{
			Password = string.Empty;
			this.Respond(ResponseType.Cancel);
			this.Hide();
		}

		void OnOk(object sender, EventArgs args)
		{
			Password = txtPassword.Password;
			this.Respond(ResponseType.Ok);
			this.Hide();
		}
	}
}
