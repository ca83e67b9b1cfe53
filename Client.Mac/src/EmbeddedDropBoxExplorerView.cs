/*
 * Exposes to the Objective-C runtime a Client.BaseView subclass that only forwards its two native
 * constructors to the base.
 */
using System;
using AppKit;
using RemoteDesktopManager.AddOn;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedDropBoxExplorerView")]
    public class EmbeddedDropBoxExplorerView : Client.BaseView
    {
        /// <summary>
        /// Used when managed code wraps an existing native instance through its handle.
        /// </summary>
        public EmbeddedDropBoxExplorerView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public EmbeddedDropBoxExplorerView(NSCoder coder) : base(coder)
        {
            
        }

    }
}
