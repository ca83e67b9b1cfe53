/*
 * Runs a dialog that asks for an OTP code. After the nib loads, it sets the header, binds the
 * password field's text to the OTP property with continuous updates, and disables OK. Each
 * keystroke goes through the binding into the OTP setter, which raises the key-value notifications
 * and then re-checks the OK button. As a result, OK tracks whether the entered code is empty.
 */
using System;
using System.Drawing;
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
    [Register("RSASecurIDCredentialPromptViewController")]
    public partial class RSASecurIDCredentialPromptViewController : Client.BaseViewController
    {
        public RSASecurIDCredentialPromptViewController(nint handle) : base(handle)
        {
        }
        [Export ("initWithCoder:")]
        public RSASecurIDCredentialPromptViewController(NSCoder coder) : base(coder)
        {
        }

        public RSASecurIDCredentialPromptViewController() : base("RSASecurIDCredentialPromptViewController", NSBundle.MainBundle)
        {
        }

        public new RSASecurIDCredentialPromptView View
        {
            get
            {
                return (RSASecurIDCredentialPromptView)base.View;
            }
        }


		#region Bindings

			string oTP;

			[Export ("oTP")]
			public string OTP
			{
				get
				{
					return oTP;
				}
				set
				{
					WillChangeValue ("oTP");
					oTP = value;
					DidChangeValue ("oTP");

					// Runs after DidChangeValue on every edit: typing "a" enables OK, and clearing
					// the field back to empty or null disables it again.
					this.ValidateState();
				}
			}

		#endregion


        #region UIViewController

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
			
			hvHeader.Image = ImageResources.DashboardRSASecurIDLarge;
			hvHeader.Title = UIResources.gbRSASecurIDPrompt;

			pvCode.TextField.Bind ("Value", this, "oTP", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });
			pvCode.ShowToggleButton = true;
			pvCode.ShowOptionButton = false;

			// Starts disabled because the field is empty at load and the OTP setter has not run
			// yet.
			this.DialogHost.OKButton.Enabled = false;
        }

		private void ValidateState ()
		{
			this.DialogHost.OKButton.Enabled = !String.IsNullOrEmpty (this.OTP);
		}

		#endregion
    }
}
