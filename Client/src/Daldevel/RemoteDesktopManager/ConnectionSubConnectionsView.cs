/*
 * Registers ConnectionSubConnectionsView with the Objective-C runtime for nib loading; its
 * constructors only pass the native handle or unarchiving coder to BaseView and add no state.
 */
using System;
using AppKit;
using Client;
using Foundation;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Resources;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionSubConnectionsView")]
    public class ConnectionSubConnectionsView : BaseView
    {
        public ConnectionSubConnectionsView (nint handle) : base (handle)
        {
		}

		[Export ("initWithCoder:")]
		public ConnectionSubConnectionsView (NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
    }
}
