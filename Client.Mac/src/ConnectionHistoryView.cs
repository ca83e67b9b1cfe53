/*
 * A registered view subclass for connection history; both constructors only hand the native handle
 * or archive coder to BaseView.
 */
using AppKit;
using Foundation;
using System;
using System.CodeDom.Compiler;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("ConnectionHistoryView")]
	public class ConnectionHistoryView : BaseView
	{
        public ConnectionHistoryView (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public ConnectionHistoryView (NSCoder coder) : base (coder)
        {
        }
    }
}
