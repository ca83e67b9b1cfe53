/*
 * Controller for a send-message dialog loaded from the SendMessageView nib. It holds the message
 * text and title as key-value-compliant properties for bindings. On awake it sets the header
 * title. When a dialog host is present, it also binds the host's OK button to the message through
 * IsNotNullNorEmptyTransformer.
 */
using System;
using Foundation;
using Client;
using AppKit;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SendMessageViewController")]
	public class SendMessageViewController : BaseViewController
	{
		public SendMessageViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SendMessageViewController (NSCoder coder) : base (coder)
		{
		}

		public SendMessageViewController () : base ("SendMessageView", NSBundle.MainBundle)
		{
		
		}

		/// <summary>
		/// The will/did pair makes the OK button binding re-evaluate on every change to the text.
		/// </summary>
		[Export("message")]
		public string Message
		{
			get
			{
				return m_message;
			}
			set
			{
				WillChangeValue("message");
				m_message = value;
				DidChangeValue("message");
			}
		}

		[Export("messageTitle")]
		public string MessageTitle
		{
			get
			{
				return m_messageTitle;
			}
			set
			{
				WillChangeValue("messageTitle");
				m_messageTitle = value;
				DidChangeValue("messageTitle");
			}
		}

		private string m_message;
		private string m_messageTitle;

		public SendMessageView View
		{
			get { return (SendMessageView)base.View; }
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			hvHeaderView.Title = UIResources.FrmSendMessage_WizardTitle;

			// Without a dialog host the OK binding is not made, so the message does not affect any
			// button.
			if (base.DialogHost != null) {
				base.DialogHost.OKButton.Bind ("Enabled".ToNSString(), this, "message", NSDictionary.FromObjectAndKey(new IsNotNullNorEmptyTransformer(),AppkitConstants.NSValueTransformerBindingOption));
			}
		}

		[Outlet]
		HeaderView hvHeaderView { get; set; }

		/// <summary>
		/// Disposes the header outlet and clears it, so a second call finds null and does nothing.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (hvHeaderView != null) {
				hvHeaderView.Dispose ();
				hvHeaderView = null;
			}
		}
	}
}
