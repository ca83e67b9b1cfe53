/*
 * Sets up an authenticator-app second factor. Each window generates a new secret when it is built
 * and shows that secret in base32. SetQRCodeImage can also render the secret as a QR code.
 * OnValidate accepts the dialog only if the typed code matches the secret, unless the user chose
 * to configure it later. OnChange enables the validate button once a code is entered or
 * configure-later is checked.
 */
using System;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Utils;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Windows.TwoFactorAuthentication
{
	public class GoogleAuthenticatorFactorWindow : TwoFactorWindow
	{

#pragma warning disable 649
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Image imgGoogleAuthQR;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Entry txtSecretKey;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Entry txtAccount;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Entry txtValidationCode;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Button butValidate;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.CheckButton chkPreConfigured;
#pragma warning restore 649

		public GoogleAuthenticatorFactorWindow(bool canConfigureLater = false) : this(canConfigureLater, BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/TwoFactorAuthentication/GoogleAuthenticatorFactorWindow.cs"))
		{
		}

		/// <summary>
		/// RawKey can be set only here, so it stays the same secret that txtSecretKey displays for
		/// the window's whole lifetime. The validate button starts enabled only when
		/// configure-later is allowed, since the code entry is normally empty at this point.
		/// </summary>
		private GoogleAuthenticatorFactorWindow(bool canConfigureLater, Gtk.Builder builder) : base(canConfigureLater, builder.GetRawOwnedObject("GoogleAuthenticatorFactorWindow"))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);
			this.AccountName = GoogleAuthenticatorTwoFactorDescriptor.AccountName;
			this.RawKey = GoogleAuthenticatorManager.GenerateSecret();
			this.txtSecretKey.Text = GoogleAuthenticatorManager.GetBase32Secret(this.RawKey);
			this.chkPreConfigured.Visible = canConfigureLater;
			this.butValidate.Sensitive = canConfigureLater || !string.IsNullOrEmpty(this.ValidationCode);
		}

		public string AccountName
		{
			get
			{
				return this.txtAccount.Text;
			}
			set
			{
				this.txtAccount.Text = value;
			}
		}

		public string RawKey { get; }

		public string ValidationCode
		{
			get
			{
				return this.txtValidationCode.Text;
			}
		}

		/// <summary>
		/// Builds the QR code from the current AccountName and RawKey. A later AccountName change
		/// appears in the image only if this method is called again.
		/// </summary>
		public void SetQRCodeImage()
		{
			byte[] img = GoogleAuthenticatorManager.GetQRCodeImage(ApplicationService.ApplicationName, this.AccountName, this.RawKey);
			this.imgGoogleAuthQR.Pixbuf = new Gdk.Pixbuf(img);
		}

		/// <summary>
		/// A visible, checked configure-later box accepts without checking any code and sets
		/// CanConfigureLater. Otherwise the code is checked with a tolerance argument of 1, and a
		/// failure keeps the dialog open.
		/// </summary>
		private void OnValidate(object sender, EventArgs args)
		{
			if (this.chkPreConfigured.Visible && this.chkPreConfigured.Active)
			{
				this.CanConfigureLater = true;
				this.Respond(Gtk.ResponseType.Accept);
				this.Hide();
				return;
			}

			if (!GoogleAuthenticatorManager.IsValid(this.RawKey, this.ValidationCode, 1))
			{
				UIManager.ShowErrorMessage(MsgResources.UnableToValidateYourEmailAuthenticator);
				return;
			}

			this.Respond(Gtk.ResponseType.Accept);
			this.Hide();
		}

		private void OnChange(object sender, EventArgs args)
		{
			// Enables validate once a code is typed or configure-later is checked.
			this.butValidate.Sensitive = !string.IsNullOrEmpty(this.ValidationCode) || this.chkPreConfigured.Active;
		}
	}
}
