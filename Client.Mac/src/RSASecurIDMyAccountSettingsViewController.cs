/*
 * Edits a stored username and PIN pair held in DataSourceManager.UserSettings. AwakeFromNib binds
 * the PIN field to Pin, builds a Clear button that is handed to the dialog host through
 * AdditionalDialogControls, and loads both values, turning null into empty. Editing changes only
 * this controller's properties. The values are written back and saved only in OnBeforeOKClick, and
 * only after base validation passes.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using AppKit;
using Core;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business.Data;
using Foundation;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.Data;
using Daldevel.RemoteDesktopManager.Properties;


namespace Daldevel.RemoteDesktopManager
{
    [Register("RSASecurIDMyAccountSettingsViewController")]
    public partial class RSASecurIDMyAccountSettingsViewController : Client.BaseViewController
    {
		/// <summary>
		/// Created in code rather than from the nib, so it already exists when AwakeFromNib styles
		/// it and AdditionalDialogControls returns it.
		/// </summary>
		NSButton btnClear = new NSButton();
	
		public RSASecurIDMyAccountSettingsViewController (nint handle) : base (handle)
        {
        }
        [Export ("initWithCoder:")]
        public RSASecurIDMyAccountSettingsViewController(NSCoder coder) : base(coder)
        {
        }

		public RSASecurIDMyAccountSettingsViewController () : base ("RSASecurIDMyAccountSettingsViewController", NSBundle.MainBundle)
		{
		}

        public new RSASecurIDMyAccountSettingsView View
        {
            get
            {
                return (RSASecurIDMyAccountSettingsView)base.View;
            }
        }


        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get
            {
                return new[] { btnClear };
            }
        }


        #region Bindings

			string username;

			[Export ("username")]
			public string Username
			{
				get
				{
					return this.username;
				}
				set
				{
					this.WillChangeValue ("username");
					this.username = value;
					this.DidChangeValue ("username");
				}
			}

			string pin;

			[Export ("pin")]
			public string Pin
			{
				get
				{
					return this.pin;
				}
				set
				{
					this.WillChangeValue ("pin");
					this.pin = value;
					this.DidChangeValue ("pin");
				}
			}

        #endregion


        #region UIViewController

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

			hvHeader.Image = ImageResources.DashboardRSASecurIDLarge;
			hvHeader.Title = UIResources.gbRSASecurIDMyAccountSettings;

			pvPin.TextField.Bind ("Value", this, "pin", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });
			pvPin.ShowToggleButton = true;
			pvPin.ShowOptionButton = false;

            btnClear.Title = UIResources.butClear;
            btnClear.BezelStyle = NSBezelStyle.Rounded;
            btnClear.Bordered = true;
            btnClear.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            btnClear.SetButtonType(NSButtonType.MomentaryPushIn);

            // Clears through the properties so the key-value notifications update bound fields;
            // the empty values are stored only if OK is clicked afterwards.
            btnClear.Activated += (s, e) =>
                {
					this.Username = String.Empty;
					this.Pin = String.Empty;
                };

			// Null settings become empty strings so the bound fields never receive null.
			this.Username = DataSourceManager.UserSettings.RSASecurIDUsername ?? String.Empty;
			this.Pin = DataSourceManager.UserSettings.RSASecurIDPin ?? String.Empty;
        }

        public override bool OnBeforeOKClick()
        {
            // Returns before anything is written, so a rejected click leaves the stored settings
            // untouched.
            if (!base.OnBeforeOKClick())
                return false;

			DataSourceManager.UserSettings.RSASecurIDUsername = this.Username ?? String.Empty;
			DataSourceManager.UserSettings.RSASecurIDPin = this.Pin ?? String.Empty;
			DataSourceManager.SaveUserSettings();

			return true;
        }

        #endregion
    }
}
