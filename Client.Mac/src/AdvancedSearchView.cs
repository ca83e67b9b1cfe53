/*
 * Registers a view type with the Objective-C runtime so nibs can instantiate it through either the
 * handle or the coder constructor; it adds no behaviour of its own.
 */
using System;
using CoreGraphics;
using Foundation;
using AppKit;
using ObjCRuntime;
using Client;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register("AdvancedSearchView")]
    public class AdvancedSearchView : BaseView
    {
        public AdvancedSearchView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public AdvancedSearchView(NSCoder coder) : base(coder)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
