/*
 * A native AppKit view that hosts the Wayk session type preferences grid. It is registered with
 * the Objective-C runtime, and the controller adds the grid to it as a subview.
 */
using System;
using System.Windows;
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Model = Client.Scaffolds.WaykSessionTypePreferencesModel;
using Daldevel.RemoteDesktopManager.Business.Options;

namespace Daldevel.RemoteDesktopManager
{
	[Register("WaykSessionTypePreferencesView")]
	public class WaykSessionTypePreferencesView : BaseView
	{
		#region Constructors
		/// <summary>
		/// Used when the runtime wraps a native instance that already exists.
		/// </summary>
		public WaykSessionTypePreferencesView(IntPtr handle) : base (handle)
		{
			
		}
		
		/// <summary>
		/// Called when the view is decoded from a nib.
		/// </summary>
		[Export("initWithCoder:")]
		public WaykSessionTypePreferencesView(NSCoder coder) : base  (coder)
		{
			
		}
		#endregion
	}
}
