/*
 * Registers an otherwise empty view under the name EmbeddedRemoteSharesView, so it can be built
 * from a native handle or decoded with a coder.
 */
using System;
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{

	[Register("EmbeddedRemoteSharesView")]
	public class EmbeddedRemoteSharesView : BaseView
	{
		public EmbeddedRemoteSharesView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public EmbeddedRemoteSharesView(NSCoder coder) : base(coder)
		{
		}


	}
}
