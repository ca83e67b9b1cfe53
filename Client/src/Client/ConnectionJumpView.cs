using System;
using Foundation;

namespace Client
{
	/// <summary>
	/// Registered under this name so the interface file can create it.
	/// </summary>
	[Register("ConnectionJumpView")]
	public class ConnectionJumpView : BaseView
	{
        #region Constructors

		// Called when created from unmanaged code
		public ConnectionJumpView(IntPtr handle) : base(handle)
		{}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
        public ConnectionJumpView(NSCoder coder) : base(coder)
		{}

		#endregion


	}
}
