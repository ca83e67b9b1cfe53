/*
 * Holds a scaling level, with a default of 100, for a view loaded from the SelectScalingLevelView
 * nib, and exposes the level to bindings under the key scalingLevel.
 */
using System;
using System.Windows.Forms;

using AppKit;

using CoreGraphics;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Settings;

using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register(nameof(SelectScalingLevelViewController))]
    public class SelectScalingLevelViewController : BaseViewController
    {
        private int _scalingLevel = 100;

        [Export("scalingLevel")]
        public int ScalingLevel
        {
            get { return _scalingLevel; }
            // The setter is private, and it raises KVO notifications under the exported key so
            // that bound controls refresh.
            private set
            {
                WillChangeValue("scalingLevel");
                _scalingLevel = value;
                DidChangeValue("scalingLevel");
            }
        }

        public SelectScalingLevelViewController(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectScalingLevelViewController(NSCoder coder)
            : base(coder)
        {
        }
        
        public SelectScalingLevelViewController(int scalingLevel = 100) : base("SelectScalingLevelView", NSBundle.MainBundle)
        {
            // Assigns the backing field directly, so no change notification is sent for the
            // initial value.
            _scalingLevel = scalingLevel;
        }

        public new SelectScalingLevelView View
        {
            get { return (SelectScalingLevelView)base.View; }
        }

    }
}
