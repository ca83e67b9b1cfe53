/*
 * Native view class for the PuTTY commands tab, offering just the handle and decoder constructors
 * the runtime uses.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("PuttyCommandsTabView")]
	public partial class PuttyCommandsTabView : BaseView
	{
		public PuttyCommandsTabView (IntPtr handle) : base (handle)
		{
		}

        [Export("initWithCoder:")]
        public PuttyCommandsTabView(NSCoder coder) : base(coder)
        {
        }
	}
}
