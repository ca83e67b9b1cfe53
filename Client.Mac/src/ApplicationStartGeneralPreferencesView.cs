/*
 * Declares a BaseView subclass registered with the Objective-C runtime under its own name, adding
 * only the handle and coder constructors through which native code creates it.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ApplicationStartGeneralPreferencesView")]
    public class ApplicationStartGeneralPreferencesView : BaseView
    {
        public ApplicationStartGeneralPreferencesView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ApplicationStartGeneralPreferencesView(NSCoder coder) : base(coder)
        {
        }
    }
}
