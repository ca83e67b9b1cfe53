/*
 * Registers SelectScalingLevelView with the Objective-C runtime as a BaseView subclass that adds
 * only the native-handle and nib-decoder constructors.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using AppKit;
using CoreGraphics;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectScalingLevelView")]
    public class SelectScalingLevelView : BaseView
    {
        public SelectScalingLevelView (IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectScalingLevelView(NSCoder coder) : base(coder)
        {
        }


    }
}
