/*
 * Registers a native view type and supplies the handle and coder constructors that the Objective-C
 * runtime uses to create it.
 */
using System;
using Foundation;

namespace SessionLogs
{
    [Register("RemoteDesktopConnectionExperienceTabView")]
    public sealed class ExperienceTabView : GatewayViewBase
	{
		public ExperienceTabView (IntPtr handle) : base (handle)
		{
		}

        [Export("initWithCoder:")]
        public ExperienceTabView(NSCoder coder) : base(coder)
        {
        }
    }
}
