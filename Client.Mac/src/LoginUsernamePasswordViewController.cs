/*
 * Collects a username and password in a dialog under a header. The optional constructor arguments
 * are stored in fields and applied in AwakeFromNib, which falls back to a credentials icon and a
 * default title when they are null. Each property setter raises key-value change notifications and
 * recomputes the dialog host's OK button, which is enabled only when both values are non-empty.
 * OnBeforeOKClick checks the same rule again and shows a message, and cancel clears both values.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Core.Graphics;

namespace Daldevel.RemoteDesktopManager
{
	[Register("LoginUsernamePasswordViewController")]
	public partial class LoginUsernamePasswordViewController : BaseViewController
	{
		#region Members

		readonly IImage _icon;
		readonly string _title;

		private string _password;
		private string _username;

		#endregion

		#region Constructor

		public LoginUsernamePasswordViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public LoginUsernamePasswordViewController(NSCoder coder) : base(coder)
		{
		}

		public LoginUsernamePasswordViewController(string username = null, string password = null, string title = null, IImage icon = null) : base("LoginUsernamePasswordViewController", NSBundle.MainBundle)
		{
			_title = title;
			_icon = icon;
			_username = username;
			_password = password;
		}

		#endregion

		#region Properties

		[Export("password")]
		public string Password
		{
			get { return _password; }
			private set
			{
				// The change notifications bracket the assignment, and SetButtonsState runs
				// between them so the OK button follows every change of the value.
				WillChangeValue("password");
				_password = value;
				SetButtonsState();
				DidChangeValue("password");
			}
		}

		[Export("username")]
		public string Username
		{
			get { return _username; }
			private set
			{
				WillChangeValue("username");
				_username = value;
				SetButtonsState();
				DidChangeValue("username");
			}
		}

		public new LoginUsernamePasswordView View => (LoginUsernamePasswordView)base.View;

		#endregion

		#region Methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			if (_icon == null)
			{
				hvHeaderView.Image = ImageResources.RibbonCredentialsLarge;
			}
			else
			{
				hvHeaderView.NSImage = _icon.ToNSImage();
			}

			if (_title == null)
			{
				hvHeaderView.Title = UIResources.FrmLoginPassword_WizardTitle;
			}
			else
			{
				hvHeaderView.Title = _title;
			}

			// The constructor writes the fields directly and bypasses the setters, so this is the
			// first time the OK button state is computed.
			SetButtonsState();
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
				return false;

			// Null and empty values both fail this check, while a value made only of whitespace
			// passes.
			if (string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(Password))
			{
				Kernel.UIService.ShowMessage(MsgResources.TheUsernameAndPasswordAreRequired);
				return false;
			}

			return true;
		}

		protected override bool OnBeforeCancelClick()
		{
			if (!base.OnBeforeCancelClick())
				return false;

			// Assigning through the setters raises change notifications and leaves OK disabled,
			// since both values are now empty.
			Username = string.Empty;
			Password = string.Empty;

			return true;
		}

		void SetButtonsState()
		{
			// Without a host or an OK button nothing happens here; the state is recomputed on the
			// next setter call.
			if (DialogHost != null)
			{
				if (DialogHost.OKButton != null)
				{
					DialogHost.OKButton.Enabled = (!string.IsNullOrEmpty(Password) && !string.IsNullOrEmpty(Username));
				}
			}
		}

		#endregion
	}
}
