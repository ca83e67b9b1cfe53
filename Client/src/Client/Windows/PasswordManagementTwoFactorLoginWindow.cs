/*
 * Asks the user for a two-factor validation code in a modal dialog. The constructor picks the
 * header image and the label suffix from the given mode. A null mode or a mode not listed in the
 * switch gets no image and a generic code label. Validate is enabled only while a code is typed,
 * and the caller reads ValidationCode and RememberDevice after the dialog ends.
 */
using System;

using Client.Sdk.Helpers;
using Client.Utils;
using Client.ViewModels;
using Client.Views;
using Client.Helpers;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

using Gdk;

using Gtk;

using Queue = System.Collections.Queue;

namespace Client.Windows
{
	public class PasswordManagementTwoFactorLoginWindow : BaseModalDialog
	{
		[Builder.Object]
		readonly Image imgHeader;

		[Builder.Object]
		readonly Label lblHeader;

		[Builder.Object]
		readonly Entry txtValidationCode;

		[Builder.Object]
		readonly CheckButton chkRememberThisDevice;

		[Builder.Object]
		readonly Button butValidate;

		/// <summary>
		/// mode selects the header. rememberMeVisible decides whether the remember-device checkbox
		/// is shown at all.
		/// </summary>
		public PasswordManagementTwoFactorLoginWindow(PasswordManagerAccessTwoFactorMode? mode, bool rememberMeVisible) :
			this(mode, rememberMeVisible, builder: BuilderHelper.CreateBuilder())
		{

		}

		PasswordManagementTwoFactorLoginWindow(PasswordManagerAccessTwoFactorMode? mode, bool rememberMeVisible, Builder builder) :
			base(builder.GetRawOwnedObject(nameof(PasswordManagementTwoFactorLoginWindow)))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			// The translated header gets a colon and space so the method name can follow it, for
			// example header text plus ": " plus the email label.
			this.lblHeader.Text += ": ";

			// A null mode and an unmatched mode end up with the same empty image and code label.
			if (mode != null)
			{
				switch (mode)
				{
					case PasswordManagerAccessTwoFactorMode.GoogleAuthenticatorOTP:
						imgHeader.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.GoogleAuthenticator, ImagePaletteType.Accent).ToPixbuf();
						this.lblHeader.Text += BusinessResources.TwoFactorAuthenticationType_GoogleAuthenticator;
						break;
					case PasswordManagerAccessTwoFactorMode.Yubikey:
						imgHeader.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Yubikey, ImagePaletteType.Accent).ToPixbuf();
						this.lblHeader.Text += BusinessResources.TwoFactorAuthenticationType_Yubikey;
						break;
					case PasswordManagerAccessTwoFactorMode.MicrosoftOTP:
						imgHeader.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.MicrosoftAuthenticator, ImagePaletteType.Accent).ToPixbuf();
						this.lblHeader.Text += BusinessResources.LastPassTwoFactorAuthenticationType_MicrosoftAuth;
						break;
					case PasswordManagerAccessTwoFactorMode.DuoSecurityOTP:
						imgHeader.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Duo, ImagePaletteType.Accent).ToPixbuf();
						this.lblHeader.Text += BusinessResources.LastPassTwoFactorAuthenticationType_Duo;
						break;
					case PasswordManagerAccessTwoFactorMode.Email:
						imgHeader.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Mail, ImagePaletteType.Accent).ToPixbuf();
						this.lblHeader.Text += UIResources.lblEmail;
						break;
					default:
						imgHeader.Pixbuf = null;
						this.lblHeader.Text += UIResources.lblCode;
						break;
				}
			}
			else
			{
				imgHeader.Pixbuf = null;
				this.lblHeader.Text += UIResources.lblCode;
			}



			// When the checkbox is hidden, RememberDevice still returns its Active state, which is
			// set by whatever the builder defines.
			this.chkRememberThisDevice.Visible = rememberMeVisible;
		}

		public string ValidationCode => this.txtValidationCode.Text;
		public bool RememberDevice => this.chkRememberThisDevice.Active;

		/// <summary>
		/// Keeps Validate disabled while the code entry is empty.
		/// </summary>
		void OnValidationCodeChange(object sender, EventArgs args)
		{
			butValidate.Sensitive = !string.IsNullOrEmpty(txtValidationCode.Text);
		}
	}
}
