/*
 * An AppKit view registered under its class name so a nib can create it; it adds no behaviour to
 * BaseView.
 */
using System;
using AppKit;
using Foundation;
using Client;
using Core;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PrivateKeyCredentialSettingsView")]
	public class PrivateKeyCredentialSettingsView : BaseView
	{
		#region Constructors

		public PrivateKeyCredentialSettingsView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PrivateKeyCredentialSettingsView(NSCoder coder) : base(coder)
		{
		}

		#endregion Constructors

		void ReleaseDesignerOutlets()
		{
		}
	}
}
