/*
 * Native view with no behaviour yet: both runtime constructors call an empty
 * `CommonInitialization` hook, which is the single place for shared setup.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("FeatureNotSupportedView")]
    public class FeatureNotSupportedView : NSView
    {
        public FeatureNotSupportedView(IntPtr handle) : base(handle)
        {
            CommonInitialization();
        }
        
        [Export("initWithCoder:")]
        public FeatureNotSupportedView(NSCoder coder) : base(coder)
        {
            CommonInitialization();
        }
        
        private void CommonInitialization()
        {

        }
    }
}
