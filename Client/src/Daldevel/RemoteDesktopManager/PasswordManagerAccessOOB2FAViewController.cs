/*
 * Prompts for a passcode, or lets the user ask for an authentication request to be sent instead,
 * inside a dialog host. The constructor builds the notice text from the delivery channel name.
 * AwakeFromNib binds the passcode field continuously to Passcode and sets up a Send Request
 * button, which the host receives through AdditionalDialogControls. Pressing Send Request closes
 * the dialog with Yes and an empty Passcode.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using PasswordManagerAccess.DashlaneLegacy;
using Client.Controls;
using Daldevel;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PasswordManagerAccessOOB2FAView")]
    public class PasswordManagerAccessOOB2FAView : BaseView
    {
        public PasswordManagerAccessOOB2FAView(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public PasswordManagerAccessOOB2FAView(NSCoder coder) : base(coder)
        {

        }
    }

    [Register("PasswordManagerAccessOOB2FAViewController")]
    public class PasswordManagerAccessOOB2FAViewController : BaseViewController
    {
        private readonly string _authentificationMessage;
        private string _passcode;
        private bool _showRememberMe;
        /// <summary>
        /// Built in code and configured in AwakeFromNib; every read of AdditionalDialogControls
        /// hands it to the host, whatever the remember-me flag.
        /// </summary>
        private readonly NSButton sendRequestButton = new NSButton();

        public PasswordManagerAccessOOB2FAViewController(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public PasswordManagerAccessOOB2FAViewController(NSCoder coder) : base(coder)
        {

        }

        public PasswordManagerAccessOOB2FAViewController(string authentificationType, bool showRememberMe) : base("PasswordManagerAccessOOB2FAView", NSBundle.MainBundle)
        {
            // authentificationType fills the placeholder of the resource message; the field is
            // readonly, so the text stays fixed for the controller's lifetime.
            _authentificationMessage = String.Format(MsgResources.AuthenticationRequestIsGoingToBeSentViaXMakeSureYourDeviceIsReadyBeforeContinuing, authentificationType);
            _showRememberMe = showRememberMe;
        }

        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get
            {
                return new NSControl[] { sendRequestButton };
            }
        }

        [Export("passcode")]
        public string Passcode
        {
            get
            {
                return _passcode;
            }

            set
            {
                WillChangeValue("passcode");
                _passcode = value;
                DidChangeValue("passcode");
            }
        }

        public new PasswordManagerAccessOOB2FAView View
        {
            get { return (PasswordManagerAccessOOB2FAView)base.View; }
        }

        [Export("authentificationMessage")]
        private string authentificationMessage
        {
            get
            {
                return _authentificationMessage;
            }
        }

        [Export("showRememberMe")]
        private bool showRememberMe
        {
            get
            {
                return _showRememberMe;
            }

            set
            {
                WillChangeValue("showRememberMe");
                _showRememberMe = value;
                DidChangeValue("showRememberMe");
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeader.Title = UIResources.gbTwoFactor;

            // Continuous updates copy each keystroke into Passcode, so it always holds the text
            // typed so far.
            pvPasscode.TextField.Bind("value", this, "passcode", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });
            pvPasscode.ShowToggleButton = true;
            pvPasscode.ShowOptionButton = false;

            sendRequestButton.Title = UIResources.butSendRequest;
            sendRequestButton.BezelStyle = NSBezelStyle.Rounded;
            sendRequestButton.Bordered = true;
            sendRequestButton.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            sendRequestButton.SetButtonType(NSButtonType.MomentaryPushIn);
            // The click handler is attached once here, after the button has been configured.
            sendRequestButton.Activated += sendRequestButtonActivated;
        }

        private void sendRequestButtonActivated(object sender, EventArgs e)
        {
            // Clears any typed text before closing, so after a send request Passcode is always
            // empty.
            Passcode = String.Empty;
            DialogHost.Close(DialogResult.Yes);
        }

        [Outlet]
        private Client.HeaderView hvHeader { get; set; }

        [Outlet]
        private Client.Controls.RDMPasswordView pvPasscode { get; set; }

        /// <summary>
        /// Disposes each connected outlet and nulls it, so a second call skips it.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }

            if (pvPasscode != null)
            {
                pvPasscode.Dispose();
                pvPasscode = null;
            }
        }
    }
}
