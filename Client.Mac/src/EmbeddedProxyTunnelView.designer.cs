namespace Daldevel.RemoteDesktopManager
{
	using System.CodeDom.Compiler;
	using Foundation;
	using System;

	[Foundation.RegisterAttribute("EmbeddedProxyTunnelView")]
	public partial class EmbeddedProxyTunnelView : Client.BaseView
	{
		public EmbeddedProxyTunnelView (IntPtr handle) : base (handle)
		{
		}

		[global::Foundation.ExportAttribute ("initWithCoder:")]
		public EmbeddedProxyTunnelView (global::Foundation.NSCoder coder) : base (coder)
		{
		}

	    void ReleaseDesignerOutlets ()
		{
		}
	}
}
