using System;
using Foundation;

namespace Client
{
	/// <summary>
	/// Registered under this name so the interface file can create it.
	/// </summary>
	[Register("ConnectionJumpHostView")]
	public class ConnectionJumpHostView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public ConnectionJumpHostView(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public ConnectionJumpHostView(NSCoder coder) : base(coder)
		{
		}

		#endregion
	}
}
