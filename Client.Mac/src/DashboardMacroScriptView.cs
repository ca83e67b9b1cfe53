/*
 * A nib-backed view for the macro and script dashboard. It adds no behaviour to RDMBaseView beyond
 * the two native constructors.
 */
using AppKit;
using Client.Controls;
using CoreGraphics;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    public partial class DashboardMacroScriptView : RDMBaseView
    {
		public DashboardMacroScriptView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]        
		public DashboardMacroScriptView (NSCoder coder) : base (coder)
		{
		}
	}
}
