/*
 * Provides a dialog for entering a validation code. The controller binds a password field's text
 * to Token. Each change to Token re-runs FormChanged, which enables OK only when the code is not
 * blank. The passcode type given at construction picks the information message and decides whether
 * resend is offered; resend closes the dialog with Retry. A remember-me checkbox is built in code,
 * handed to the dialog host through AdditionalDialogControls, and bound to RememberMe. The two
 * view classes add only the native-handle and coder constructors.
 */
using System;
using Client;
using Client.Controls;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
	[Register("DashlaneValidationCodeView")]
	public class DashlaneValidationCodeView : BaseView
	{
		#region Constructors
		public DashlaneValidationCodeView(nint handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public DashlaneValidationCodeView(NSCoder coder) : base(coder)
		{
		}
		#endregion
	}


	[Register("DashlaneValidationCodeViewController")]
	public class DashlaneValidationCodeViewController : BaseViewController
	{
		#region Fields

		/// <summary>
		/// Set only by the passcode-type constructor; instances created through the other
		/// constructors keep the enum's default value.
		/// </summary>
		private readonly DashlanePasscodeType _passCodeType;

		private bool _rememberMe;
		private string _token;

		/// <summary>
		/// Built in code rather than in the nib so the dialog host can take it through
		/// AdditionalDialogControls; its title, style and binding are applied in AwakeFromNib.
		/// </summary>
		private readonly NSButton _rememberMeCheckBox = new NSButton();

		#endregion

		#region Constructors
		public DashlaneValidationCodeViewController(nint handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public DashlaneValidationCodeViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Loads the controller's nib from the main bundle and records the passcode type that
		/// drives the message and resend visibility.
		/// </summary>
		public DashlaneValidationCodeViewController(DashlanePasscodeType passcodeType) : base(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(146104), NSBundle.MainBundle)
		{
			this._passCodeType = passcodeType;
		}

		#endregion

		#region Methods

		public override System.Collections.Generic.IEnumerable<NSControl> AdditionalDialogControls => new[] { this._rememberMeCheckBox };

		#region Properties

		#region Outlets

		[Export("rememberMe")]
		public bool RememberMe
		{
			get { return this._rememberMe; }
			set
			{
				// The change notifications around the write let bound controls see the new value,
				// such as the checkbox cell bound in AwakeFromNib with this same key.
				this.WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(146083));
				this._rememberMe = value;
				this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(146083));
			}
		}

		[Export("token")]
		public string Token
		{
			get { return this._token; }
			set
			{
				// After notifying bindings, FormChanged re-evaluates the OK button, so each
				// keystroke pushed in by the continuous binding can enable or disable it.
				this.WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(85058));
				this._token = value;
				this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(85058));
				this.FormChanged();
			}
		}

		public new DashlaneValidationCodeView View => (DashlaneValidationCodeView) base.View;

		#endregion

		#region Bindings
		[Export("informationMessage")]
		private string InformationMessage
		{
			get
			{
				// Email codes get the message that a code is on its way; every other type gets the
				// prompt to enter a code.
				if (this._passCodeType == DashlanePasscodeType.Email)
				{
					return MsgResources.DashlaneEmailOnTheWay;
				}

				return MsgResources.DashlaneGoogleAuthEnterCode;
			}
		}
		[Export("resendButtonVisible")]
		private bool ResendButtonVisible
		{
			// Resending is only meaningful for emailed codes, so the button is shown for Email
			// alone.
			get { return this._passCodeType == DashlanePasscodeType.Email;}
		}
		#endregion
		#endregion

		#region Helpers
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.hvHeader.Image = ImageResources.DashboardDashlaneLarge;
			this.hvHeader.Title = UIResources.lblValidationCode;

			// ContinuouslyUpdatesValue pushes every keystroke into Token instead of waiting for
			// editing to end. FormChanged then sets the initial OK state while Token is still
			// null, which disables OK if a host is present.
			this.pvTokenCode.TextField.Bind(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(1416), this, A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(85058), new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true });
			this.FormChanged();

			//Remember me checkbox
			this._rememberMeCheckBox.Title = UIResources.lblRememberMe;
			this._rememberMeCheckBox.BezelStyle = NSBezelStyle.Rounded;
			this._rememberMeCheckBox.Bordered = true;
			this._rememberMeCheckBox.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
			this._rememberMeCheckBox.SetButtonType(NSButtonType.Switch);
			// Binds the checkbox cell to RememberMe with the same key the property uses for its
			// notifications, so toggling the box writes the field.
			this._rememberMeCheckBox.Cell.Bind(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(1416), this, A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(146083), (NSObjectExtensions.BindingOptions)null);

		}

		/// <summary>
		/// Does nothing without a dialog host. Otherwise OK is enabled only when the token has a
		/// non-whitespace character: "  " disables it, while " 12 " enables it.
		/// </summary>
		private void FormChanged()
		{
			//Check if the form is valid
			if (this.DialogHost != null)
			{
				if (string.IsNullOrWhiteSpace(this._token))
				{
					this.DialogHost.OKButton.Enabled = false;
					return;
				}
				else
				{
					this.DialogHost.OKButton.Enabled = true;
				}

			}

		}
		#endregion

		#region Actions
		[Action("ButResend_Click:")]
		private void ButResendClick(Foundation.NSObject sender)
		{
			// Closing with Retry gives a result distinct from OK and Cancel; the token entered so
			// far is not read here.
			this.DialogHost.Close(System.Windows.Forms.DialogResult.Retry);
		}
		#endregion
		#endregion

		#region Outlets

		[Outlet]
		private HeaderView hvHeader { get; set; }
		[Outlet]
		private RDMPasswordView pvTokenCode { get; set; }

		/// <summary>
		/// Releases both outlets and sets them to null so a repeated call skips them.
		/// </summary>
		private void DisposeTableView()
		{
			if (this.hvHeader != null)
			{
				this.hvHeader.Dispose();
				this.hvHeader = null;
			}

			if (this.pvTokenCode != null)
			{
				this.pvTokenCode.Dispose();
				this.pvTokenCode = null;
			}
		}
		
		#endregion
	}

	[Register("DashlaneMyAccountSettingsView")]
	public class DashlaneMyAccountSettingsView : BaseView
	{
		#region Constructors
		public DashlaneMyAccountSettingsView(nint handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public DashlaneMyAccountSettingsView(NSCoder coder) : base(coder)
		{
		}
		#endregion
	}

}
