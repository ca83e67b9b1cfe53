/*
 * Registered view class for the Secret Server password nib; it only passes the native handle and
 * coder constructors through to BaseView.
 */
using System;
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.Components;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SecretServerPasswordView")]
	public class SecretServerPasswordView : BaseView
	{
		#region Constructors

		public SecretServerPasswordView(nint handle) : base(handle) { }
		
		[Export ("initWithCoder:")]
		public SecretServerPasswordView(NSCoder coder) : base(coder) { }
		#endregion

		/// <summary>
		/// This view declares no outlets, so the release method has nothing to dispose.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
		}
	}
}
