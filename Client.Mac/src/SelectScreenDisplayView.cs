/*
 * Registers a view type with the Objective-C runtime for nib loading; the designer-outlet release
 * method has nothing to free because the view declares no outlets.
 */
using System;
using CoreGraphics;
using Foundation;
using AppKit;
using ObjCRuntime;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectScreenDisplayView")]
    public class SelectScreenDisplayView : BaseView
    {
        public SelectScreenDisplayView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectScreenDisplayView(NSCoder coder) : base(coder)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
