/*
 * Native view class for the PuTTY General tab, with the handle and decoder constructors the
 * runtime needs.
 */
using Client;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("PuttyGeneralTabView")]
	public partial class PuttyGeneralTabView : BaseView
	{
		public PuttyGeneralTabView (IntPtr handle) : base (handle)
		{
		}

        [Export("initWithCoder:")]
        public PuttyGeneralTabView(NSCoder coder) : base(coder)
        {
        }
	}
}
