/*
 * Edits the user's Hub username kept in the user settings. AwakeFromNib sets up the header, builds
 * a Clear button that the dialog receives through AdditionalDialogControls, and loads HubUsername
 * into the KVO-exported Username property. Clear only empties Username. Nothing is stored until OK
 * writes the value back and calls SaveUserSettings. Release detaches the Clear handler.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("HubCredentialsMyAccountSettingsView")]
	public class HubCredentialsMyAccountSettingsView : BaseView
	{
		public HubCredentialsMyAccountSettingsView(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public HubCredentialsMyAccountSettingsView(NSCoder coder) : base(coder) { }
	}
	
	[Register("HubCredentialsMyAccountSettingsViewController")]
	public class HubCredentialsMyAccountSettingsViewController : BaseViewController
	{
		public HubCredentialsMyAccountSettingsViewController(IntPtr handle) : base(handle) { }

		[Export ("initWithCoder:")]
		public HubCredentialsMyAccountSettingsViewController(NSCoder coder) : base(coder) { }
		
		public HubCredentialsMyAccountSettingsViewController() : base(@"HubCredentialsMyAccountSettingsView", NSBundle.MainBundle) { }
		
		/// <summary>
		/// Exported as "username" with Will/DidChangeValue, so the bound field updates when Clear
		/// sets the value in code.
		/// </summary>
		[Export("username")] 
		private string Username
		{
			get { return _Username; }
			set
			{
				WillChangeValue("username");
				_Username = value;
				DidChangeValue("username");
			}
		}
		private string _Username;

		/// <summary>
		/// Created in code rather than in the nib. Each read of AdditionalDialogControls wraps this
		/// same instance in a new array.
		/// </summary>
		private readonly NSButton _clearButton = new NSButton();
		
		public new HubCredentialsMyAccountSettingsView View => (HubCredentialsMyAccountSettingsView)base.View;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.hvHeader.Title = UIResources.gbDaldevelHubMyAccountSettings;
			this.hvHeader.Image = ImageResources.CredentialHubLarge;

			this._clearButton.Title = UIResources.butClear;
			this._clearButton.BezelStyle = NSBezelStyle.Rounded;
			this._clearButton.Bordered = true;
			this._clearButton.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
			this._clearButton.SetButtonType(NSButtonType.MomentaryPushIn);
			this._clearButton.Activated += _ConnectButton_Activated;
			
			// A null stored username is shown as an empty string.
			this.Username = DataSourceManager.UserSettings.HubUsername ?? string.Empty;
		}
		
		public override IEnumerable<NSControl> AdditionalDialogControls => new []{_clearButton};
		
		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
				return false;
			
			// Null is coalesced to empty, so the stored username is never null after OK.
			DataSourceManager.UserSettings.HubUsername = this.Username ?? string.Empty;
			DataSourceManager.SaveUserSettings();

			return true;
		}

		/// <summary>
		/// The handler is removed only when the base Release succeeds; a false result leaves it
		/// attached.
		/// </summary>
		public override bool Release()
		{
			if (!base.Release())
				return false;
			this._clearButton.Activated -= _ConnectButton_Activated;
			return true;
		}
		
		[Outlet]
		private HeaderView hvHeader { get; set; }


		/// <summary>
		/// Handles the Clear button. It blanks the field only; the saved username changes only if
		/// OK is pressed afterwards.
		/// </summary>
		private void _ConnectButton_Activated(object sender, EventArgs e)
		{
			this.Username = string.Empty;
		}
	}
}
