using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ConnectionLogEntryView")]
	public partial class ConnectionLogEntryView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public ConnectionLogEntryView(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public ConnectionLogEntryView(NSCoder coder) : base(coder)
		{
		}

		#endregion
	}
}
