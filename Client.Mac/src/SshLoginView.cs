/*
 * Registered view class for the SSH login nib; it only passes the native handle and coder
 * constructors to BaseView.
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
	[Register ("SshLoginView")]
	public class SshLoginView : BaseView
	{
		#region Constructors
		
		public SshLoginView (nint handle) : base (handle) { }
		
		[Export ("initWithCoder:")]
		public SshLoginView (NSCoder coder) : base (coder) { }
		#endregion

		/// <summary>
		/// The view has no outlets, so this release method is empty.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
		}
	}
}
