/*
 * Edits the Secret Server user name kept in the data source's user settings. AwakeFromNib loads
 * the stored name into SecretServerUserName and styles a Clear button. The base class receives
 * that button through AdditionalDialogControls. OnBeforeOKClick is the only place that writes the
 * name back and saves the settings, then it defers to the base check.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business.PasswordManagers.SecretServer;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SecretServerMyAccountSettingsViewController")]
	public class SecretServerMyAccountSettingsViewController : BasePasswordViewController
	{
	    /// <summary>
	    /// Backing field for SecretServerUserName.
	    /// </summary>
	    private string _secretServerUserName;
	    /// <summary>
	    /// Created when the field is initialized, so AdditionalDialogControls can return it before
	    /// AwakeFromNib gives it a title and style.
	    /// </summary>
	    private readonly NSButton _clearButton = new NSButton();

        #region Constructors
		
		public SecretServerMyAccountSettingsViewController (nint handle) : base (handle) { }
		
		[Export ("initWithCoder:")]
		public SecretServerMyAccountSettingsViewController (NSCoder coder) : base (coder) { }

		public SecretServerMyAccountSettingsViewController() : base("SecretServerMyAccountSettingsView")
		{
			
		}
		#endregion
		
		#region Properties

		public override IEnumerable<NSControl> AdditionalDialogControls { get { return new [] { _clearButton }; } }

		/// <summary>
		/// The manual WillChangeValue and DidChangeValue calls let key-value observers of
		/// secretServerUserName see values assigned from code, such as the initial load or Clear.
		/// </summary>
		[Export("secretServerUserName")]
		public string SecretServerUserName { get { return _secretServerUserName; } set { WillChangeValue("secretServerUserName"); _secretServerUserName = value; DidChangeValue("secretServerUserName"); } }

	    public new SecretServerMyAccountSettingsView View { get { return (SecretServerMyAccountSettingsView)base.View; } }

		#endregion



        #region Methods

	    public override void AwakeFromNib()
	    {
	        base.AwakeFromNib();
			headerView.Title = UIResources.FrmSecretServerMyAccountSettings_WizardTitle;
			headerView.Image = ImageResources.CredentialSecretServerLarge;
			_clearButton.Title = UIResources.butClear;
            _clearButton.BezelStyle = NSBezelStyle.Rounded;
            _clearButton.Bordered = true;
			_clearButton.Font = NSFont.SystemFontOfSize(13);
            _clearButton.SetButtonType(NSButtonType.MomentaryPushIn);

            _clearButton.Activated += ClearButtonOnActivated;

	        // Reads the stored name each time the nib awakes, replacing any value set earlier.
	        SecretServerUserName = Kernel.DataSourceService.UserSettings.SecretServerUsername;
		}

	    /// <summary>
	    /// Only empties the edited value; the stored setting changes when OK is pressed.
	    /// </summary>
	    private void ClearButtonOnActivated(object sender, EventArgs eventArgs)
	    {
		    SecretServerUserName = string.Empty;
	    }
		public override bool OnBeforeOKClick()
		{
		    // The setting is stored and saved before the base check runs, so the save happens
		    // whatever the base returns.
		    Kernel.DataSourceService.UserSettings.SecretServerUsername = SecretServerUserName;
		    Kernel.DataSourceService.SaveUserSettings();

            return base.OnBeforeOKClick();
		}

		#endregion

		#region Outlets

		[Outlet]
		private HeaderView headerView { get; set; }

		private void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}
		}

		#endregion
	}
}
