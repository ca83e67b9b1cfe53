/*
 * Builds a dialog that shows a host, an optional port and a fingerprint, with a message saying the
 * host's authenticity cannot be established. Message and FingerPrint are exposed to Objective-C
 * through Export. The caller reads the outcome from the dialog result together with
 * RememberServer: OK is relabelled Resume, Cancel is relabelled Disconnect, and an extra button
 * sets RememberServer and closes with OK.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using Foundation;
using AppKit;
using Client;

#endregion

namespace Daldevel.RemoteDesktopManager
{
    [Register("ServerMismatchView")]
    public class ServerMismatchView : BaseView
    {
		public ServerMismatchView(IntPtr handle) : base(handle)
        {
        }
        
        [Export("initWithCoder:")]
		public ServerMismatchView(NSCoder coder) : base(coder)
        {
        }
    }

	[Register("ServerMismatchViewController")]
	public class ServerMismatchViewController : BaseViewController
	{
        readonly string _host;
        readonly int _port;

		/// <summary>
		/// This is the extra button handed to the dialog host through AdditionalDialogControls; its
		/// title, style and action are set in AwakeFromNib.
		/// </summary>
		readonly NSButton _resumeAndRememberButton = new NSButton();
        readonly string _fingerPrint = string.Empty;

		public ServerMismatchViewController(IntPtr handle) : base(handle)
		{
		}

        [Export("initWithCoder:")]
		public ServerMismatchViewController(NSCoder coder) : base(coder)
		{
		}

        public ServerMismatchViewController(string host, int port, string fingerPrint) : base("ServerMismatchViewController", NSBundle.MainBundle)
		{
			_fingerPrint = fingerPrint;
			_host = host;
			_port = port;
        }

		public override IEnumerable<NSControl> AdditionalDialogControls
        {
			get
			{
				return new NSButton[] { this._resumeAndRememberButton };
			}
        }

        bool _rememberServer = false;
		/// <summary>
		/// Exported so the Objective-C side can read the text, which is rebuilt from the host, the
		/// port and the resource format on every read.
		/// </summary>
		[Export("message")]
		public string Message
        {
			get
			{
                string authenticityOfHostXCantBeEstablished = Daldevel.RemoteDesktopManager.Properties.UIResources.lblTheAuthenticityOfHostXCantBeEstablished;
				string hostString = "{0}{1}";
				string portString = string.Empty;
                if (_port > 0)
				{
					portString = (":"+_port);
				}

				// With a positive port the placeholder gets ":" plus the port, e.g. host "srv" and
				// port 22 give "srv:22"; with port 0 or less it reads "srv".
				return string.Format(authenticityOfHostXCantBeEstablished, string.Format(hostString, _host, portString));
			}
        }

		/// <summary>
		/// Private to managed code but visible to Objective-C through Export.
		/// </summary>
		[Export("fingerPrint")]
        string FingerPrint
        {
			get
			{
				return _fingerPrint;
			}
        }

        public bool RememberServer
        {
            get { return _rememberServer; }
            private set { _rememberServer = value; }
        }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.DialogHost.OKButton.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.butResume;
			this.DialogHost.CancelButton.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.butDisconnect;
			this._resumeAndRememberButton.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.butResumeAndRememberServer;
			this._resumeAndRememberButton.BezelStyle = NSBezelStyle.Rounded;
            this._resumeAndRememberButton.SetButtonType(NSButtonType.MomentaryPushIn);
			// This button differs from OK only by setting RememberServer before closing with OK,
			// so callers must check RememberServer after an OK result.
			this._resumeAndRememberButton.Activated += delegate (object sender, EventArgs e)
			{
				this.RememberServer = true;
				this.DialogHost.Close(System.Windows.Forms.DialogResult.OK);
			};
		}

        /// <summary>
        /// The cast throws if the loaded view is not a ServerMismatchView.
        /// </summary>
        public new ServerMismatchView View
        {
            get { return (ServerMismatchView)base.View; }
        }
	}
}
