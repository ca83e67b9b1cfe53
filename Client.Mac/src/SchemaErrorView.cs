/*
 * Empty AppKit view registered with the Objective-C runtime; SchemaErrorViewController's View
 * property casts its root view to this type.
 */
using System;
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	#region SchemaErrorView

	[Register("SchemaErrorView")]
	public class SchemaErrorView : BaseView
	{
		public SchemaErrorView(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public SchemaErrorView(NSCoder coder) : base(coder) { }
	}

	#endregion
}
