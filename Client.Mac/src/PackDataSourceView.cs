/*
 * Exposes a view to the Objective-C runtime as PackDataSourceView, adding nothing to BaseView but
 * the constructors that native code calls.
 */
using AppKit;
using Client;
using Foundation;
using System;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PackDataSourceView")]
    public class PackDataSourceView : BaseView
    {
        public PackDataSourceView(IntPtr handle) : base(handle) { }

        /// <summary>
        /// Cocoa calls this when it unarchives the view from a nib or storyboard.
        /// </summary>
        [Export("initWithCoder:")]
        public PackDataSourceView(NSCoder coder) : base(coder) { }
    }
}
