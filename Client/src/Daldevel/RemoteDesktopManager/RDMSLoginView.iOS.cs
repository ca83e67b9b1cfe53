/*
 * Registers a BaseView subclass as RDMSLoginView so nib loading can build it through its handle or
 * coder constructor.
 */
using AppKit;
using Client;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RDMSLoginView")]
	public class RDMSLoginView : BaseView
	{
		public RDMSLoginView(nint handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public RDMSLoginView(NSCoder coder) : base(coder)
		{
		}

		private void ReleaseDesignerOutlets()
		{
		}
	}
}
