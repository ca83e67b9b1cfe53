/*
 * Empty view subclass registered with the Objective-C runtime, so the note dialog's interface file
 * can create it from a handle or coder.
 */
using System;
using Foundation;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionLogNoteView")]
    public class ConnectionLogNoteView : BaseView
    {
        #region Constructor
        public ConnectionLogNoteView(IntPtr handle) : base(handle)
        {
        }
        [Export("initWithCoder:")]
        public ConnectionLogNoteView(NSCoder coder) : base(coder)
        {
        }
        #endregion
    }
}
