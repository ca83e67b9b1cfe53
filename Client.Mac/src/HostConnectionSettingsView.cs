/*
 * Registers this empty view class under an Objective-C name so a nib can create it; both
 * constructors only hand their argument to the base view.
 */
using System;
using AppKit;
using Client;
using Client.Controls;
using Foundation;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;





namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Host connection settings view.
	/// </summary>
	[Register("HostConnectionSettingsView")]
	public class HostConnectionSettingsView : BaseView
	{
		#region Constructors
		public HostConnectionSettingsView(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// Runs when the view is unarchived from a nib.
		/// </summary>
		[Export("initWithCoder:")]
		public HostConnectionSettingsView(NSCoder coder) : base(coder)
		{
		}
		#endregion

		void ReleaseDesignerOutlets()
		{
		}
	}
}
