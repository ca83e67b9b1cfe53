/*
 * Dialog controller that collects a Dashlane validation code and hands the host dialog an extra
 * Remember me checkbox. The passcode type passed at construction selects the information message
 * and whether the resend button is shown; both are exported as keys for the nib. The code field is
 * bound to Token, and its setter re-evaluates the host's OK button so that OK is enabled only
 * while the code is not blank. The resend action closes the host with a Retry result instead of
 * OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("DashlaneValidationCodeViewController")]
    public class DashlaneValidationCodeViewController : BaseViewController
    {
        public DashlaneValidationCodeViewController (IntPtr handle) : base (handle)
        {
        }

		[Export("initWithCoder:")]
        public DashlaneValidationCodeViewController (NSCoder coder) : base (coder)
        {
        }

        /// <summary>
        /// Created in code rather than in the nib, and configured in AwakeFromNib.
        /// </summary>
        private readonly NSButton _rememberMeButton = new NSButton();

        private bool _rememberMe;

        private string _token;

        /// <summary>
        /// Each access builds a new array, but the array always holds the same button instance.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new NSControl[] { this._rememberMeButton };

        [Export("rememberMe")]
        public bool RememberMe
        {
            get => this._rememberMe;
            set
            {
                this.WillChangeValue("rememberMe");
                this._rememberMe = value;
                this.DidChangeValue("rememberMe");
            }
        }
        
        /// <summary>
        /// Only this constructor sets the passcode type; the handle and coder constructors leave it
        /// at its default value.
        /// </summary>
        public DashlaneValidationCodeViewController(DashlanePasscodeType passcodeType) : base("DashlaneValidationCodeViewController", NSBundle.MainBundle)
        {
            this._passcodeType = passcodeType;
        }

        private readonly DashlanePasscodeType _passcodeType;

        public new DashlaneValidationCodeView View => (DashlaneValidationCodeView)base.View;

        [Export("token")]
        public string Token
        {
            get => this._token;
            set
            {
                this.WillChangeValue("token");
                this._token = value;
                this.DidChangeValue("token");
                // Runs on every change, including each keystroke that arrives through the
                // continuous binding.
                this.UpdateControl();
            }
        }

        public override void AwakeFromNib()
        {
	        base.AwakeFromNib();
            hvHeader.Image = Managers.ImageResources.DashboardDashlaneLarge;
            hvHeader.Title = Properties.UIResources.lblValidationCode;
            this.pvTokenCode.TextField.Bind("Value", this, "token", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });
            // Sets the initial OK state: Token is still null here, so OK starts disabled when a
            // host is attached.
            UpdateControl();

            this._rememberMeButton.Title = Properties.UIResources.lblRememberMe;
            this._rememberMeButton.BezelStyle = NSBezelStyle.Rounded;
            this._rememberMeButton.Bordered = true;
            this._rememberMeButton.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            this._rememberMeButton.SetButtonType(NSButtonType.Switch);
            // Binding the cell's Value to rememberMe links the checkbox state to the RememberMe
            // bool in both directions.
            this._rememberMeButton.Cell.Bind("Value", this, "rememberMe");
        }
        
        private void UpdateControl()
        {
           // With no host there is no OK button to update; the state is computed again on the next
           // Token change.
           if (this.DialogHost != null)
            {
                // Input made only of whitespace counts as empty, so "  " keeps OK disabled.
                if (string.IsNullOrWhiteSpace(this.Token))
                    this.DialogHost.OKButton.Enabled = false;
                else
                    this.DialogHost.OKButton.Enabled = true;
            }
        }

        /// <summary>
        /// Email codes get the message that the email is on the way; every other type gets the
        /// authenticator prompt.
        /// </summary>
        [Export("informationMessage")]
        private string InformationMessage => this._passcodeType == DashlanePasscodeType.Email ? Properties.MsgResources.DashlaneEmailOnTheWay : Properties.MsgResources.DashlaneGoogleAuthEnterCode;

        [Export("resendButtonVisible")]
        private bool IsResendButtonVisible => this._passcodeType == DashlanePasscodeType.Email;

        [Action("ButResend_Click:")]
        private void ButResend_Click(NSObject sender)
        {
	        this.DialogHost.Close(System.Windows.Forms.DialogResult.Retry);
        }

        #pragma warning disable 0169, 0649
        
        [Outlet]
    	private HeaderView hvHeader { get; set; }

        [Outlet]
    	private RDMPasswordView pvTokenCode { get; set; }
        #pragma warning restore 0169, 0649

        private void ReleaseDesignerOutlets()
        {
            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }

            if (pvTokenCode != null)
            {
                pvTokenCode.Dispose();
                pvTokenCode = null;
            }
        }
    }
}
