using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	public partial class EmbeddedViewLogFileView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public EmbeddedViewLogFileView(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public EmbeddedViewLogFileView(NSCoder coder) : base(coder)
		{
		}

		#endregion
	}
}
