/*
 * Registers an Objective-C visible view type that only provides constructors for creation from a
 * native handle or a decoded nib, and adds no behavior or outlets of its own.
 */
using System;
using System.Linq;
using Foundation;
using AppKit;
using Client;
using Client.Scaffolds;
using Client.Presenters;
using Client.Touch;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RemoteDesktopConnectionGeneralTabView")]
	public class RemoteDesktopConnectionGeneralTabView : BaseView
	{
		public RemoteDesktopConnectionGeneralTabView(IntPtr handle) : base(handle)
		{
		}

		// Called when created from unmanaged code
		[Export("initWithCoder:")]
		public RemoteDesktopConnectionGeneralTabView(NSCoder coder) : base(coder)
		{
		}

        private void ReleaseDesignerOutlets()
        {
        }

	}
}
