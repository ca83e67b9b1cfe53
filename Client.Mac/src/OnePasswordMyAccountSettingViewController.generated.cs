/*
 * Sheet that collects the 1Password user name, password and secret key for the current user. It
 * starts from the values in DataSourceManager.UserSettings. The password and secret key fields are
 * bound to key-value-observed properties, so edits land in the backing fields as they are typed. A
 * Clear button added to the dialog's controls empties all three values. On OK the values are
 * checked in order, and they are written back and saved only if none is empty.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;

	using System.CodeDom.Compiler;

	using System.Collections.Generic;

	using Foundation;

	using AppKit;

	using Daldevel.RemoteDesktopManager.Managers;

	using Daldevel.RemoteDesktopManager.Properties;

	[Register ("OnePasswordMyAccountSettingViewController")]
	public class OnePasswordMyAccountSettingViewController : Client.BaseViewController
	{
		/// <summary>
		/// Backing fields for the exported properties below. They are only changed through those
		/// setters, so observers are notified.
		/// </summary>
		private string passwordValue;
		private string secretKeyValue;
		private string userNameValue;

		[Outlet]
		private Client.HeaderView hvHeader { get; set; }

		[Outlet]
		private Client.Controls.RDMPasswordView pvPassword { get; set; }

		[Outlet]
		private Client.Controls.RDMPasswordView pvSecretKey { get; set; }

		/// <summary>
		/// Built in code rather than loaded from the nib, and handed to the dialog through
		/// AdditionalDialogControls.
		/// </summary>
		private readonly NSButton _btnClear = new NSButton();

		public OnePasswordMyAccountSettingViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public OnePasswordMyAccountSettingViewController (NSCoder coder) : base (coder)
		{
		}

		public OnePasswordMyAccountSettingViewController () : base (nameof(OnePasswordMyAccountSettingViewController), NSBundle.MainBundle)
		{
		}

		public override IEnumerable<NSControl> AdditionalDialogControls => new[] { _btnClear };

		public new OnePasswordMyAccountSettingView View {
			get { return (OnePasswordMyAccountSettingView)base.View; }
		}

		/// <summary>
		/// The setter wraps the assignment in WillChangeValue/DidChangeValue with the exported key,
		/// so the bound text field shows values set from code.
		/// </summary>
		[Export ("password")]
		private string Password {
			get {
				return this.passwordValue;
			}

			set {
				this.WillChangeValue ("password");
				this.passwordValue = value;
				this.DidChangeValue ("password");
			}
		}

		[Export ("secretKey")]
		private string SecretKey {
			get {
				return this.secretKeyValue;
			}

			set {
				this.WillChangeValue ("secretKey");
				this.secretKeyValue = value;
				this.DidChangeValue ("secretKey");
			}
		}

		[Export ("userName")]
		private string UserName {
			get {
				return this.userNameValue;
			}

			set {
				this.WillChangeValue ("userName");
				this.userNameValue = value;
				this.DidChangeValue ("userName");
			}
		}

		public override void AwakeFromNib() {
			base.AwakeFromNib();

			// Missing settings become empty strings, so the fields start blank.
			UserName = DataSourceManager.UserSettings.OnePasswordUsername ?? string.Empty;
			Password = DataSourceManager.UserSettings.OnePasswordPassword ?? string.Empty;
			SecretKey = DataSourceManager.UserSettings.OnePasswordSecretKey ?? string.Empty;

			hvHeader.Image = ImageResources.DashboardOnePasswordLarge;
			hvHeader.Title = BusinessResources.CredentialResolverConnectionType_OnePassword;

			// ContinuouslyUpdatesValue pushes each keystroke into Password, so OnBeforeOKClick
			// sees the current text without waiting for the field to finish editing.
			pvPassword.TextField.Bind(Client.AppkitConstants.NSValueBinding, this, "password",
				new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });

			pvSecretKey.TextField.Bind(Client.AppkitConstants.NSValueBinding, this, "secretKey",
				new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });

			_btnClear.Title = UIResources.butClear;
			_btnClear.BezelStyle = NSBezelStyle.Rounded;
			_btnClear.Bordered = true;
			_btnClear.Font = NSFont.SystemFontOfSize(13);
			_btnClear.SetButtonType(NSButtonType.MomentaryPushIn);
			// Resets the three values through their setters, so the bound password and secret key
			// fields clear as well.
			_btnClear.Activated += (o, args) =>
			{
				UserName = string.Empty;
				Password = string.Empty;
				SecretKey = string.Empty;
			};
		}

		/// <summary>
		/// Stops at the first failing check: the base check, then user name, password and secret
		/// key. Each failure shows a message and returns false. Settings are saved only when every
		/// check passes.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			if (string.IsNullOrEmpty(UserName))
			{
				MessageBoxHelper.Info(MsgResources.TheUserNameIsRequired);
				return false;
			}

			if (string.IsNullOrEmpty(Password))
			{
				MessageBoxHelper.Info(MsgResources.ThePasswordIsRequired);
				return false;
			}

			if (string.IsNullOrEmpty(SecretKey))
			{
				MessageBoxHelper.Info(MsgResources.SecretKeyIsRequired);
				return false;
			}

			DataSourceManager.UserSettings.OnePasswordUsername = UserName;
			DataSourceManager.UserSettings.OnePasswordPassword = Password;
			DataSourceManager.UserSettings.OnePasswordSecretKey = SecretKey;
			DataSourceManager.SaveUserSettings();
			return true;
		}

		/// <summary>
		/// Releases the three nib outlets. _btnClear is created in code and is not released here.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (pvPassword != null) {
				pvPassword.Dispose ();
				pvPassword = null;
			}

			if (pvSecretKey != null) {
				pvSecretKey.Dispose ();
				pvSecretKey = null;
			}

			if (hvHeader != null) {
				hvHeader.Dispose ();
				hvHeader = null;
			}
		}
	}
}
