using AppKit;
using CoreGraphics;
using Foundation;
using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// View class for the unsupported-entries dialog. The "Register" name must match the XIB class
	/// name.
	/// </summary>
	[Register ("BatchEditUnsupportedConnectionListView")]
	public class BatchEditUnsupportedConnectionListView : Client.BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public BatchEditUnsupportedConnectionListView (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public BatchEditUnsupportedConnectionListView (NSCoder coder) : base (coder)
		{
		}
		#endregion
	}
}
