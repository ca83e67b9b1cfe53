/*
 * Registers a BaseView subclass for the Objective-C runtime without adding behaviour.
 */
using AppKit;
using Foundation;
using System;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RDMS2FAView")]
    public class RDMS2FAView : BaseView
    {
        public RDMS2FAView(nint handle) : base(handle)
        {
        }
        /// <summary>
        /// Invoked when the view is decoded from an archived layout.
        /// </summary>
        [Export("initWithCoder:")]
        public RDMS2FAView(NSCoder coder) : base(coder)
        {

        }
    }
}
