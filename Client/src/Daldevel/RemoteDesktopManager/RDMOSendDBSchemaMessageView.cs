/*
 * Registers the view class for the database-schema message nib, with the two constructors Cocoa
 * uses to recreate it.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RDMOSendDBSchemaMessageView")]
	public class RDMOSendDBSchemaMessageView : BaseView
	{
		public RDMOSendDBSchemaMessageView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public RDMOSendDBSchemaMessageView(Foundation.NSCoder coder) : base(coder)
		{
		}
	}
}
