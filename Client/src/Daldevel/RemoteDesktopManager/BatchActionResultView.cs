/*
 * Gives the batch action result screen its native-backed view; both constructors only pass their
 * handle or coder to BaseView.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	public partial class BatchActionResultView : BaseView
	{
		public BatchActionResultView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public BatchActionResultView (NSCoder coder) : base (coder)
		{
		}
	}
}
