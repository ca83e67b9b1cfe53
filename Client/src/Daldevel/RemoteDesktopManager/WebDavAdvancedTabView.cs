/*
 * Registers this WebDav tab view with the Objective-C runtime, leaving both constructors to
 * BaseView.
 */
namespace Daldevel.RemoteDesktopManager
{
	using AppKit;
	using Client;
using Daldevel.RemoteDesktopManager.Databases;
	using Foundation;
	using System;
	
	[Register ("WebDavAdvancedTabView")]
	public class WebDavAdvancedTabView : BaseView
	{
		public WebDavAdvancedTabView (IntPtr handle) : base (handle)
		{}
		
		/// <summary>
		/// Used when the view is loaded from a nib.
		/// </summary>
		[Export("initWithCoder:")]
		public WebDavAdvancedTabView (NSCoder coder) : base (coder)
		{}
	}
}
