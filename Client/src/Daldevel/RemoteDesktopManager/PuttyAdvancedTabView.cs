/*
 * Registered custom view for the PuTTY settings' advanced tab, providing only the native and
 * nib-loading constructors.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PuttyAdvancedTabView")]
	public class PuttyAdvancedTabView : BaseView
	{
		#region Constructors

		public PuttyAdvancedTabView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PuttyAdvancedTabView(NSCoder coder) : base(coder)
		{
		}

		#endregion
	}
}
