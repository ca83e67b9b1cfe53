/*
 * Runs the dialog that sets a new password for an SQLite data source. Two password fields and a
 * quality view are bound by key-value coding to Password and ConfirmPassword. OnBeforeOKClick
 * checks those values before the dialog may close. Initialize creates an extra No Password button,
 * which the base class gets through AdditionalDialogControls. The constructor body reads that
 * button, so it relies on Initialize having created it during base construction. Pressing the
 * button empties Password and closes the host dialog.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.Components;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SQLiteChangePasswordViewController")]
	public class SQLiteChangePasswordViewController : BasePasswordViewController
	{
		/// <summary>
		/// Built in code by Initialize rather than wired as an outlet, so ReleaseDesignerOutlets
		/// does not dispose it.
		/// </summary>
		NSButton noPasswordButton;

		#region Constructors
		
		public SQLiteChangePasswordViewController (nint handle) : base (handle) { }
		
		[Export ("initWithCoder:")]
		public SQLiteChangePasswordViewController (NSCoder coder) : base (coder) { }

		/// <summary>
		/// Passing true hides the No Password button, so the user cannot choose an empty password
		/// this way.
		/// </summary>
		public SQLiteChangePasswordViewController(bool hideNoPassword = false) : base("SQLiteChangePasswordView")
		{
			noPasswordButton.Hidden = hideNoPassword;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Exposes the No Password button to the base class as an extra control for the dialog.
		/// </summary>
		public override IEnumerable<NSControl> AdditionalDialogControls
		{
			get { return new [] { noPasswordButton }; }
		}
		
		[Export ("confirmPassword")]
		public string ConfirmPassword { get; set; }
		
		[Export ("password")]
		public string Password { get; set; }
		
		public new SQLiteChangePasswordView View { get { return (SQLiteChangePasswordView)base.View; } }

		#endregion

		#region Methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			hvHeaderView.Image = ImageResources.RibbonChangePasswordLarge;
			hvHeaderView.Title = UIResources.FrmSQLiteDataSourceManagePassword_WizardTitle;

			pvPassword.ShowOptionButton = true;
			pvPassword.ShowToggleButton = false;
			// The continuous-update option pushes each keystroke into Password, so OnBeforeOKClick
			// sees the current text even if editing never ended.
			pvPassword.TextField.Bind(new NSString("value"), this, "password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			
			pvConfirmPassword.ShowOptionButton = false;
			pvConfirmPassword.ShowToggleButton = false;
			pvConfirmPassword.TextField.Bind(new NSString("value"), this, "confirmPassword", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			
			// The quality view observes the same "password" key, so it follows the text typed in
			// the first field.
			pqvPassword.Bind(new NSString("password"), this, "password", ObjectHelper.NSDictionaryEmpty);
		}

		/// <summary>
		/// Returns true only when Password is not blank, passes ValidatePassword, and equals
		/// ConfirmPassword. A blank or whitespace password returns false with no message. For
		/// example, "abc" confirmed as "abd" passes the first two checks, then shows the mismatch
		/// message and returns false.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			if (string.IsNullOrWhiteSpace(Password))
				return false;

			if (!SQLiteConnectionDataSource.ValidatePassword(Password))
			{
				// The message is formatted with the forbidden-character list, so the user can see
				// which characters to remove.
				Kernel.UIService.ShowErrorMessage(string.Format(MsgResources.ThePasswordContainsAnInvalidCharacter, SQLiteConnectionDataSource.ForbiddenCharacters), false);
				return false;
			}

			if (Password != ConfirmPassword)
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.YourPasswordsDonTMatch);
				return false; //Keep the dialog box active
			}

			return true;
		}

		protected override void Initialize()
		{
			base.Initialize();

			// Both values start as empty strings rather than null, so the bindings and the
			// equality check begin from known values.
			Password = string.Empty;
			ConfirmPassword = string.Empty;

			noPasswordButton = new NSButton
			{
				Title = UIResources.butNoPassword,
				Font = NSFont.SystemFontOfSize(13),
				Bordered = true,
				BezelStyle = NSBezelStyle.Rounded
			};
			noPasswordButton.SetButtonType(NSButtonType.MomentaryPushIn);

			noPasswordButton.Activated += NoPasswordButton_Activated;
		}

		/// <summary>
		/// Clearing Password means "no password" to whoever reads it after the dialog closes. If
		/// DialogHost is null, only the clearing happens.
		/// </summary>
		private void NoPasswordButton_Activated(object sender, EventArgs e)
		{
			Password = string.Empty;
			DialogHost?.Close();
		}

		#endregion

		#region Outlets

		[Outlet]
		private HeaderView hvHeaderView { get; set; }

		[Outlet]
		private PasswordQualityView pqvPassword { get; set; }
		
		[Outlet]
		private RDMPasswordView pvConfirmPassword { get; set; }
		
		[Outlet]
		private RDMPasswordView pvPassword { get; set; }

		/// <summary>
		/// Releases the four nib outlets; noPasswordButton is not among them.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (pqvPassword != null)
			{
				pqvPassword.Dispose();
				pqvPassword = null;
			}

			if (pvConfirmPassword != null)
			{
				pvConfirmPassword.Dispose();
				pvConfirmPassword = null;
			}

			if (pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}

			if (hvHeaderView != null)
			{
				hvHeaderView.Dispose();
				hvHeaderView = null;
			}
		}
		
		#endregion
	}
}
