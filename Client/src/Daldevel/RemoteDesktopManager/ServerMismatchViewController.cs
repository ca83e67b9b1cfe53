/*
 * Drives the dialog that asks whether to continue with an SSH server whose host key could not be
 * verified, showing its host, port and fingerprint through bound properties. The dialog host's OK
 * and Cancel buttons are retitled Resume and Disconnect from resources. An extra button is added
 * that sets RememberServer and also closes with OK, so callers read the DialogResult together with
 * RememberServer.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("ServerMismatchViewController")]
	public class ServerMismatchViewController : Client.BaseViewController
	{
        /// <summary>
        /// Created with the controller and supplied to the dialog host through
        /// AdditionalDialogControls; AwakeFromNib titles the button and wires its click.
        /// </summary>
        readonly NSButton resumeAndTrustServerButton = new NSButton();
        /// <summary>
        /// Stays empty for nib-created instances, which get no host or port either.
        /// </summary>
        private readonly string fingerPrintString = string.Empty;
        private readonly string host;
        private readonly int port;
        private bool rememberServer;

        public ServerMismatchViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ServerMismatchViewController(NSCoder coder) : base(coder)
        {
        }

        public ServerMismatchViewController(string host, int port, string fingerPrint)
            : base("ServerMismatchViewController", NSBundle.MainBundle)
        {
            this.fingerPrintString = fingerPrint;
            this.host = host;
            this.port = port;
        }

        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get { return new[] {resumeAndTrustServerButton}; }
        }

        [Export("message")]
        public string Message
        {
            get
            {
                string msg = Daldevel.RemoteDesktopManager.Properties.UIResources.lblTheAuthenticityOfHostXCantBeEstablished;
                // The port is appended only when it is positive: host h with port 22 gives "h:22",
                // while port 0 gives "h".
                string host = string.Format("{0}{1}", this.host, this.port > 0 ? ":" + this.port.ToString() : string.Empty);
                return string.Format(msg, host);
            }
        }

        public bool RememberServer
        {
            get { return rememberServer; }
            // Only the extra button sets this, so the plain Resume button leaves it false.
            private set { rememberServer = value; }
        }

        public new ServerMismatchView View
        {
            get { return (ServerMismatchView)base.View; }
        }

        [Export("fingerPrint")]
        string FingerPrint
        {
            get { return this.fingerPrintString; }
        }

		public override void AwakeFromNib()
		{
            base.AwakeFromNib();

			DialogHost.OKButton.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.butResume;
            DialogHost.CancelButton.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.butDisconnect;

			resumeAndTrustServerButton.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.butResumeAndRememberServer;
			resumeAndTrustServerButton.BezelStyle = NSBezelStyle.Rounded;
			resumeAndTrustServerButton.SetButtonType(NSButtonType.MomentaryPushIn);
			resumeAndTrustServerButton.Activated += (sender, e) =>
			{
				this.RememberServer = true;
				DialogHost.Close(System.Windows.Forms.DialogResult.OK);
			};
		}
	}
}
