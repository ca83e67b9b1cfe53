/*
 * An AppKit view registered under a native class name; it adds no behaviour to BaseView and only
 * passes construction through.
 */
using System;

using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedFtpNativeView")]
    public class EmbeddedFtpNativeView : BaseView
    {
        public EmbeddedFtpNativeView(IntPtr handle) : base (handle)
        {
        }
        
        /// <summary>
        /// Exported as initWithCoder: so AppKit can build this view when unarchiving it, such as
        /// from a nib.
        /// </summary>
        [Export("initWithCoder:")]
        public EmbeddedFtpNativeView(NSCoder coder) : base (coder)
        {
        }
        
    }
}
