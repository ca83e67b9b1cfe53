/*
 * Declares the device picker's view as a type registered with the native runtime, with the two
 * runtime constructors and an empty outlet release method.
 */
using System;

using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SpiceworksSelectDeviceView")]
	public class SpiceworksSelectDeviceView : BaseView
	{
		public SpiceworksSelectDeviceView (IntPtr handle) : base (handle)
		{
		}
        [Export("initWithCoder:")]
        public SpiceworksSelectDeviceView (NSCoder coder) : base (coder)
        {
		}

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
