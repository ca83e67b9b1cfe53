/*
 * Lets the user view and edit the Secret Server username kept in user settings. AwakeFromNib sets
 * up the header and a Clear button and loads the current username into SecretServerUserName. The
 * Clear button only empties that in-memory value. The value is written to user settings and saved
 * only in OnBeforeOKClick, before the base check runs.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SecretServerMyAccountSettingsViewController")]
    /// <summary>
    /// Represents the controller for customizing your Secret Server account.
    /// </summary>
    public class SecretServerMyAccountSettingsViewController : BasePasswordViewController
    {
        #region Private Fields

        /// <summary>
        /// One button instance for the controller's lifetime, handed to the dialog through
        /// AdditionalDialogControls.
        /// </summary>
        private readonly NSButton _clearNSButton = new NSButton();

        #endregion

        #region Constructors

        // Called when created from unmanaged code
        public SecretServerMyAccountSettingsViewController(IntPtr handle)
            : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public SecretServerMyAccountSettingsViewController(NSCoder coder)
            : base(coder)
        {
        }

		// Call to load from the XIB/NIB file
		public SecretServerMyAccountSettingsViewController()
            : base("SecretServerMyAccountSettings")
        {
        }

        #endregion

        #region Outlets

        [Outlet]
		private Client.HeaderView headerView { get; set; }

		void ReleaseDesignerOutlets ()
		{
			// Disposes the header outlet and sets it to null, so a repeated call does nothing
			// more.
			if (headerView != null) {
				headerView.Dispose ();
				headerView = null;
			}
		}

		#endregion


		public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get
            {
                // Returns the same button each time, wrapped in a new array.
                return new[]
                {
                    _clearNSButton
                };
            }
        }

        #region Properties

        private string _secretServerUserName;

        [Export ("secretServerUserName")]
        public string SecretServerUserName
        {
            get { return _secretServerUserName; }
            // Wraps the assignment in WillChangeValue/DidChangeValue so key-value observers of
            // this key see changes made from code, such as by the Clear button.
            set
            {
                WillChangeValue("secretServerUserName");
                _secretServerUserName = value;
                DidChangeValue("secretServerUserName");
            }
        }

        #region Accessors

        public new SecretServerMyAccountSettingsView View { get { return (SecretServerMyAccountSettingsView)base.View; } }

        #endregion

        #endregion


        #region Overrides

        public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			headerView.Title = UIResources.FrmSecretServerMyAccountSettings_WizardTitle;
			headerView.Image = ImageResources.CredentialSecretServerLarge;

			_clearNSButton.Title = UIResources.butClear;
			_clearNSButton.BezelStyle = NSBezelStyle.Rounded;
			_clearNSButton.Bordered = true;
			_clearNSButton.Font = NSFont.SystemFontOfSize(13);
			_clearNSButton.SetButtonType(NSButtonType.MomentaryPushIn);
			// Subscribed once here; the handler only resets the username.
			_clearNSButton.Activated += clearButton_Activated;

            // Going through the property rather than the field notifies observers of the initial
            // value.
            SecretServerUserName = Kernel.DataSourceService.UserSettings.SecretServerUsername;
        }

        #endregion

       
		/// <summary>
		/// Writes the edited name to user settings and saves them first, so the save happens
		/// whatever the base OnBeforeOKClick then returns.
		/// </summary>
		public override bool OnBeforeOKClick()
        {
            Kernel.DataSourceService.UserSettings.SecretServerUsername = SecretServerUserName;
            Kernel.DataSourceService.SaveUserSettings();

            return base.OnBeforeOKClick();
        }

		/// <summary>
		/// Clears only the bound value; nothing is stored until OnBeforeOKClick runs.
		/// </summary>
		private void clearButton_Activated (object sender, EventArgs e)
		{
			SecretServerUserName = string.Empty;
		}
	}
}
