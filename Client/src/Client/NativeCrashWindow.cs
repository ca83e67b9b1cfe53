/*
 * Registers this window class under its Objective-C name so interface files can load it,
 * forwarding both native constructors to the base window.
 */
using System;
using AppKit;
using Foundation;

namespace Client
{
    [Register("NativeCrashWindow")]
    public class NativeCrashWindow : BaseWindow
    {
        public NativeCrashWindow(nint handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public NativeCrashWindow(NSCoder coder)
            : base(coder)
        {
        }

        /// <summary>
        /// Adds nothing beyond the base class's handling after loading.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }
    }
}
