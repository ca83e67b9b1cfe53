/*
 * Declares a view registered with the Objective-C runtime as PagedPreferencesView, buildable from
 * a native handle or from an archive coder.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PagedPreferencesView")]
    public class PagedPreferencesView : BaseView
    {
        public PagedPreferencesView(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PagedPreferencesView(NSCoder coder) : base(coder)
        {

        }
    }
}
