/*
 * An AppKit view registered under its class name so a nib can create it; it adds nothing to
 * BaseView and has no outlets.
 */
using System;
using Client;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
	[Register("DefaultCredentialSettingsView")]
	public class DefaultCredentialSettingsView : BaseView
	{
		#region Constructors

		public DefaultCredentialSettingsView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public DefaultCredentialSettingsView(NSCoder coder) : base(coder)
		{
		}

		#endregion Constructors

		void ReleaseDesignerOutlets()
		{
		}
	}
}
