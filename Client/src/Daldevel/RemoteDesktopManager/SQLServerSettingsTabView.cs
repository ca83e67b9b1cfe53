/*
 * Exposes this settings tab view to the Objective-C runtime under its registered name, with
 * construction left to BaseView.
 */
namespace Daldevel.RemoteDesktopManager
{
	using AppKit;
	using Client;
	using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Databases;
	using Foundation;
	using System;
	
	[Register("SQLServerSettingsTabView")]
	public class SQLServerSettingsTabView : BaseView
	{
		/// <summary>
		/// Wraps an existing native instance by its handle.
		/// </summary>
		public SQLServerSettingsTabView (IntPtr handle) : base (handle)
		{
		}
		
		[Export("initWithCoder:")]
		public SQLServerSettingsTabView (NSCoder coder) : base (coder)
		{
		}

		private void ReleaseDesignerOutlets ()
		{
		}
	}
}
