using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	public partial class DeleteLogView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public DeleteLogView(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public DeleteLogView(NSCoder coder) : base(coder)
		{
		}

		#endregion
	}
}
