/*
 * Registers this tab view with the Objective-C runtime by name; both constructors only forward to
 * BaseView.
 */
namespace Daldevel.RemoteDesktopManager
{
	using AppKit;
	using Client;
	using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Databases;
	using Foundation;
	using System;
	
	[Register("SQLServerAdvancedTabView")]
	public class SQLServerAdvancedTabView : BaseView
	{
		public SQLServerAdvancedTabView (IntPtr handle) : base (handle)
		{
		}
		
		/// <summary>
		/// Invoked when the view is unarchived from a nib.
		/// </summary>
		[Export("initWithCoder:")]
		public SQLServerAdvancedTabView (NSCoder coder) : base (coder)
		{
		}

		private void ReleaseDesignerOutlets ()
		{
		}
	}
}
