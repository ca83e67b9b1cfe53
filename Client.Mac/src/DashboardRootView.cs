/*
 * A nib-backed view that adds nothing to RDMBaseView beyond the two native constructors AppKit
 * uses to create it.
 */
using Client.Controls;
using System;
using AppKit;
using Foundation;
using CoreGraphics;


namespace Daldevel.RemoteDesktopManager
{
	public partial class DashboardRootView : RDMBaseView
    {
		public DashboardRootView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]        
		public DashboardRootView (NSCoder coder) : base (coder)
		{
		}      
	}
}
