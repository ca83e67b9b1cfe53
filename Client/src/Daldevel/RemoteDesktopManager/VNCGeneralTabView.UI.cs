/*
 * Declares an empty registered view type for the VNC general tab, built from a native handle or a
 * coder, with no outlets to release.
 */
namespace Daldevel.RemoteDesktopManager
{
	using AppKit;
	using Client;
	using Foundation;
	using CoreGraphics;
	using System;
	using System.CodeDom.Compiler;

	[Register (nameof(VNCGeneralTabView))]
	public class VNCGeneralTabView : BaseView
	{
		public VNCGeneralTabView (IntPtr handle) : base (handle) { }
		[Export ("initWithCoder:")]
		public VNCGeneralTabView (NSCoder coder) : base (coder) { }

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
