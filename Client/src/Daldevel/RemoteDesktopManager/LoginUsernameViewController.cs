/*
 * Asks the user for a username in a dialog whose title and header icon can be overridden. The
 * Username setter raises a key-value change and then re-evaluates the OK button, which stays
 * enabled only while the username is non-empty. OK also refuses an empty username, and Cancel
 * clears it so callers see an empty value after a cancelled dialog.
 */
using System;
using AppKit;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager
{
	public partial class LoginUsernameViewController : Client.BaseViewController
	{
		private readonly Image _icon;
		private readonly string _title;

		public LoginUsernameViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public LoginUsernameViewController (NSCoder coder) : base (coder)
		{
		}
		
		/// <summary>
		/// A null or empty title and a null icon fall back to default resources in AwakeFromNib.
		/// </summary>
		public LoginUsernameViewController(string title = null, Image icon = null) : base ("LoginUsernameViewController", NSBundle.MainBundle)
		{
			_title = title;
			_icon = icon;
		}
        
		[Export ("username")]
		public string Username
		{
			get { return _username; }
			private set
			{
				WillChangeValue ("username");
				_username = value;
				DidChangeValue ("username");
				
				OnUsernameChanged();
			}
		}
		private string _username;
        
		public new LoginUsernameView View
		{
			get
			{
				return (LoginUsernameView) base.View;
			}
		}
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			
			headerView.Image = _icon ?? ImageResources.RibbonCredentialsLarge;
			headerView.Title = string.IsNullOrEmpty(_title) ? UIResources.FrmLoginPassword_WizardTitle : _title;

			// Sets the OK button's first state; with nothing entered, Username is null and OK
			// starts disabled.
			OnUsernameChanged();
		}
		
		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick()) return false;

			// Checked again here even though OK is disabled while the username is empty.
			if (string.IsNullOrEmpty(Username))
			{
				UIService.ShowMessage(MsgResources.TheUserNameIsRequired);
				return false;
			}
			
			return true;
		}

		protected override bool OnBeforeCancelClick()
		{
			if (!base.OnBeforeCancelClick()) return false;

			Username = string.Empty;

			return true;
		}

		private void OnUsernameChanged()
		{
			// When the view is not hosted yet, DialogHost or its OK button can be null, and then
			// the button state is left unchanged.
			if (DialogHost != null && DialogHost.OKButton != null)
			{
				DialogHost.OKButton.Enabled = !string.IsNullOrEmpty(Username);
			}
		}
	}
}
