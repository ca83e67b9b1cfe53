/*
 * Asks for a one-time code in a dialog. The password view's text field is bound to the OTP
 * property, so each edit runs the OTP setter. The setter raises the key-value change notifications
 * and then sets whether the host dialog's OK button is enabled. AwakeFromNib sets the header,
 * creates the binding and starts with OK disabled, so it must run before any code is typed.
 */
using AppKit;
using Foundation;
using System;
using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RSASecurIDCredentialPromptViewController")]
	public class RSASecurIDCredentialPromptViewController : BaseViewController
	{
		private string m_otp;

		[Export("OTP")]
		public string OTP
		{
			get => this.m_otp;
			set
			{
				this.WillChangeValue("OTP");
				this.m_otp = value;
				this.DidChangeValue("OTP");
				RefreshControls();
			}
		}

        #region Constructors

        public RSASecurIDCredentialPromptViewController (IntPtr handle) : base (handle)
		{
		}

	    [Export("initWithCoder:")] public RSASecurIDCredentialPromptViewController(NSCoder coder) : base(coder) { }

        public RSASecurIDCredentialPromptViewController() : base("RSASecurIDCredentialPromptView", NSBundle.MainBundle)
        {
        }

        #endregion

        public new RSASecurIDCredentialPromptView View => (RSASecurIDCredentialPromptView)base.View;

        #region Method overrides

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeader.Image = Managers.ImageResources.DashboardRSASecurIDLarge;
            hvHeader.Title = Properties.UIResources.gbRSASecurIDPrompt;

            // ContinuouslyUpdatesValue pushes every keystroke into OTP, not only the value at the
            // end of editing, so the OK button follows the text as it is typed.
            pvCode.TextField.Bind("value", this, "OTP", new NSObjectExtensions.BindingOptions() {ContinuouslyUpdatesValue = true});
            pvCode.ShowToggleButton = true;
            pvCode.ShowOptionButton = false;
            // The setter has not run yet and OTP is still null, so OK is disabled here to match
            // until the first edit.
            DialogHost.OKButton.Enabled = false;
        }

	    #endregion

	    #region Private Methods

        private void RefreshControls()
        {
            // Typing "123" enables OK; clearing the field back to an empty string disables it
            // again.
            DialogHost.OKButton.Enabled = !String.IsNullOrEmpty(OTP);
        }

        #endregion

        #region Outlets

        [Outlet]
        private HeaderView hvHeader { get; set; }

        [Outlet]
        private RDMPasswordView pvCode { get; set; }

        /// <summary>
        /// Disposes each outlet the nib connected and clears the reference, so a second call skips
        /// outlets that are already released.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }

            if (pvCode != null)
            {
                pvCode.Dispose();
                pvCode = null;
            }
        }

        #endregion
    }
}
