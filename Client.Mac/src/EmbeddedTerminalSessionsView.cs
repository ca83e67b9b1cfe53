/*
 * AppKit view registered as EmbeddedTerminalSessionsView over BaseView; it has no outlets, so
 * releasing designer outlets frees nothing.
 */
using Client;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{

	[Register("EmbeddedTerminalSessionsView")]
	public class EmbeddedTerminalSessionsView : BaseView
	{
		public EmbeddedTerminalSessionsView(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public EmbeddedTerminalSessionsView(NSCoder coder) : base(coder) { }

		void ReleaseDesignerOutlets()
		{
		}
	}
}
