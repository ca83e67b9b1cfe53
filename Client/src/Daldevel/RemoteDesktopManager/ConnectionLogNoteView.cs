/*
 * Supplies the native view class for the connection log note nib. Its constructors only forward
 * the native handle or coder to BaseView, and it declares no outlets of its own.
 */
using System;
using AppKit;
using Core.Native.macOS.Extensions;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionLogNoteView")]
    public class ConnectionLogNoteView : BaseView
    {
        public ConnectionLogNoteView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ConnectionLogNoteView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
