/*
 * Registers this view with the Objective-C runtime and provides the handle and coder constructors
 * used when instances come from native code.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SelectBitWardenEntryView")]
	public class SelectBitWardenEntryView : BaseView
	{
		#region Constructors

		public SelectBitWardenEntryView (nint handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SelectBitWardenEntryView (NSCoder coder) : base (coder)
		{
		}
		#endregion
	}
}
