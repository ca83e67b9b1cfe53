/*
 * Drives a password-only login page whose header is filled from resources when the nib wakes.
 * Password holds key-value observable state for the page. Keyboard focus moves to the secure field
 * only after the view appears, because the field has no window before that point.
 */
using Foundation;
using AppKit;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("UserLoginPasswordOnlyViewController")]
	public class UserLoginPasswordOnlyViewController : Client.BaseViewController
	{
		public UserLoginPasswordOnlyViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public UserLoginPasswordOnlyViewController (NSCoder coder) : base (coder)
		{
		}

		public UserLoginPasswordOnlyViewController () : base ("UserLoginPasswordOnlyViewController", NSBundle.MainBundle)
		{
		}

		[Outlet]
		Client.HeaderView headerView { get; set; }

		[Outlet]
		NSSecureTextField txtPassword { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (headerView != null) {
				headerView.Dispose ();
				headerView = null;
			}

			if (txtPassword != null) {
				txtPassword.Dispose ();
				txtPassword = null;
			}
		}

		/// <summary>
		/// Starts as an empty string rather than null, so readers of the key get a string before
		/// anything is typed.
		/// </summary>
		string _password = string.Empty;

		[Export ("password")]
		public string Password {
			get { return _password; }
			// Wraps the assignment in will and did change notifications for "password", so
			// key-value observers of that key see each new value.
			set {
				WillChangeValue ("password");
				_password = value;
				DidChangeValue ("password");
			}
		}

		public new UserLoginPasswordOnlyView View {
			get {
				return (UserLoginPasswordOnlyView)base.View;
			}
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			headerView.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.FrmUserLogin_WizardTitle;
			headerView.Image = Daldevel.RemoteDesktopManager.Managers.ImageResources.RibbonCredentialsLarge;
		} 

		public override void ViewDidAppear ()
		{
			base.ViewDidAppear ();

			// Puts keyboard focus in the password field once the view is in its window. txtPassword
			// must be connected in the nib, or this line throws.
			txtPassword.Window?.MakeFirstResponder (txtPassword);
		}
	}
}
