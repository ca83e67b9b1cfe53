using AppKit;
using CoreGraphics;
using Foundation;
using System;
using Client;
using Client.Controls;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// View registered for XIB loading. It declares no outlets, so there is nothing to release.
	/// </summary>
	[Foundation.Register ("EmbeddedProxyTunnelView")]
	public class EmbeddedProxyTunnelView : BaseView
    {
	    // Called when created from unmanaged code
	    public EmbeddedProxyTunnelView (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Foundation.Export("initWithCoder:")]
		public EmbeddedProxyTunnelView (Foundation.NSCoder coder) : base (coder)
		{
	    }

	    private void ReleaseDesignerOutlets()
	    {
	    }
	}
}
