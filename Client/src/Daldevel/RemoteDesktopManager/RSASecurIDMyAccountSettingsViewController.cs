/*
 * Edits the user's own RSA SecurID username and PIN, which are kept in
 * DataSourceManager.UserSettings rather than in a connection entry. AwakeFromNib loads both values
 * into the KVO-backed Username and Pin properties, and the PIN field is bound to Pin.
 * OnBeforeOKClick writes both values back and saves the user settings. A Clear button is handed to
 * the host dialog through AdditionalDialogControls; it only empties the two properties, so nothing
 * is stored until OK.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using static Client.Enums;
using static Client.Resources;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RSASecurIDMyAccountSettingsViewController")]
    public class RSASecurIDMyAccountSettingsViewController : BaseViewController
    {
        private string _user;
        private string _pin;
        /// <summary>
        /// Created with the controller but titled, styled and wired only in AwakeFromNib.
        /// </summary>
        private AppKit.NSButton _clearButton = new NSButton();

        public RSASecurIDMyAccountSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RSASecurIDMyAccountSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public RSASecurIDMyAccountSettingsViewController() : base(AppKitConstants.NibName, NSBundle.MainBundle)
        {
        }

        public new RSASecurIDMyAccountSettingsView View => (RSASecurIDMyAccountSettingsView)base.View;
        
        /// <summary>
        /// Each read builds a new array around the same button instance.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new[] { this._clearButton };

        [Outlet]
        private HeaderView hvHeader { get; set; }

        [Outlet]
        private Client.Controls.RDMPasswordView pvPin { get; set; }

        [Export("username")]
        public string Username
        {
            get { return this._user; }
            set
            {
                // The KVO notifications make bound controls refresh when code assigns the value,
                // as loading and the Clear button do.
                this.WillChangeValue(AppKitConstants.Username);
                this._user = value;
                this.DidChangeValue(AppKitConstants.Username);
            }
        }

        [Export("pin")]
        public string Pin
        {
            get { return this._pin; }
            set
            {
                // Notifies observers of the pin key, which the PIN field is bound to below.
                this.WillChangeValue(AppKitConstants.Pin);
                this._pin = value;
                this.DidChangeValue(AppKitConstants.Pin);
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.hvHeader.Image = ImageResources.DashboardRSASecurIDLarge;
            this.hvHeader.Title = UIResources.gbRSASecurIDMyAccountSettings;

            // Binds to this controller's own pin key, continuously, so Pin follows each keystroke.
            this.pvPin.TextField.Bind(AppKitConstants.Value, this, AppKitConstants.Pin, new NSDictionary(AppKitConstants.ContinuouslyUpdatesValue, true));

            this.pvPin.ShowToggleButton = true;
            this.pvPin.ShowOptionButton = false;

            this._clearButton.Title = UIResources.butClear;
            this._clearButton.BezelStyle = NSBezelStyle.Rounded;
            this._clearButton.Bordered = true;
            this._clearButton.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            this._clearButton.SetButtonType(NSButtonType.MomentaryPushIn);
            // The handler only resets the properties; the stored settings change only on OK.
            this._clearButton.Activated += CClearButtonOnActivated;

            // Missing stored values become empty strings so the fields never start from null.
            Username = DataSourceManager.UserSettings.RSASecurIDUsername ?? string.Empty;
            Pin = DataSourceManager.UserSettings.RSASecurIDPin ?? string.Empty;
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            // Null properties are saved as empty strings, and both are assigned before the single
            // SaveUserSettings call.
            DataSourceManager.UserSettings.RSASecurIDUsername = Username ?? string.Empty;
            DataSourceManager.UserSettings.RSASecurIDPin = Pin ?? string.Empty;
            DataSourceManager.SaveUserSettings();

            return true;
        }

        private void CClearButtonOnActivated(object sender, EventArgs e)
        {
            // Setting through the properties, not the fields, lets the bound PIN field clear on
            // screen.
            Username = string.Empty;
            Pin = string.Empty;
        }

        /// <summary>
        /// Disposes the header and PIN view outlets and clears their references; a later call skips
        /// both.
        /// </summary>
        private void __UIBinding()
        {
            if (this.hvHeader != null)
            {
                this.hvHeader.Dispose();
                this.hvHeader = null;
            }

            if (this.pvPin != null)
            {
                this.pvPin.Dispose();
                this.pvPin = null;
            }
        }
    }
}
