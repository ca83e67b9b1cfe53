/*
 * Registers an Objective-C view class with constructors for a native handle and for decoding from
 * a nib.
 */
using AppKit;
using Foundation;
using ObjCRuntime;
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("EmbeddedLogView")]
    public class EmbeddedLogView : Client.BaseView
    {
        #region Constructors
        public EmbeddedLogView (IntPtr handle) : base (handle)
        {
        }
        
        [Export ("initWithCoder:")]
        public EmbeddedLogView (NSCoder coder) : base (coder)
        {
        }
        #endregion
    }
}
