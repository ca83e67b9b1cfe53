/*
 * Plain controller that loads the "FeatureNotSupportedView" nib from the main bundle. It can also
 * be created by the runtime from a handle or a coder. Every constructor runs the same empty
 * `CommonInitialization` hook.
 */
using System;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("FeatureNotSupportedViewController")]
    public class FeatureNotSupportedViewController : NSViewController
    {
        public FeatureNotSupportedViewController(IntPtr handle) : base(handle)
        {
            CommonInitialization();
        }
        
        [Export("initWithCoder:")]
        public FeatureNotSupportedViewController(NSCoder coder) : base(coder)
        {
            CommonInitialization();
        }

        public FeatureNotSupportedViewController() : base("FeatureNotSupportedView", NSBundle.MainBundle)
        {
            CommonInitialization();
        }
        
        /// <summary>
        /// Casts the base view, so it throws if the nib's root view is not a
        /// `FeatureNotSupportedView`.
        /// </summary>
        public new FeatureNotSupportedView View
        {
            get
            {
                return (FeatureNotSupportedView) base.View;
            }
        }

        private void CommonInitialization()
        {

        }
    }
}
