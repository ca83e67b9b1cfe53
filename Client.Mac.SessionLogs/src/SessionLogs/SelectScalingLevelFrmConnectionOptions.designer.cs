using System;
using System.CodeDom.Compiler;
using Foundation;
using AppKit;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;

namespace SessionLogs
{
    [Register("SelectScalingLevelView")]
    public sealed class ScalingLevelView : SettingsViewBase
    {
        public ScalingLevelView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ScalingLevelView(NSCoder coder) : base(coder)
        {
        }
    }

    [Register("SelectScalingLevelViewController")]
    public sealed class ScalingLevelViewController : DialogBase
    {
        private int scalingLevel = 100;

        // IMPORTANT: This variables are used by the bindings mechanism. 
        // They must be cast as type compatible with your backend UI as they will be marshalled.
        // You can read and set the value of this variable. 

        [Export("scalingLevel")]
        public int ScalingLevel
        {
            get
            {
                return this.scalingLevel;
            }

            private set
            {
                this.WillChangeValue("scalingLevel");

                this.scalingLevel = value;

                this.DidChangeValue("scalingLevel");
            }
        }
        public ScalingLevelView TypedView
        {
            get
            {
                return (ScalingLevelView)base.View;
            }
        }

        public ScalingLevelViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ScalingLevelViewController(NSCoder coder) : base(coder)
        {
        }

        public ScalingLevelViewController(int scalingLevel = 100) : base("SelectScalingLevelViewController", NSBundle.MainBundle)
        {
            this.scalingLevel = scalingLevel;
        }
    }
}
