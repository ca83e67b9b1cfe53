/*
 * Declares the group picker's view, registered with the native runtime; it has only the two
 * runtime constructors and an empty outlet release method.
 */
using System;

using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SpiceworksSelectGroup")]
	public class SpiceworksSelectGroup : BaseView
	{
		public SpiceworksSelectGroup (IntPtr handle) : base (handle)
		{
		}
        [Export("initWithCoder:")]
        public SpiceworksSelectGroup (NSCoder coder) : base (coder)
        {
		}

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
