/*
 * Custom view registered under its Objective-C name for the PuttyRebex conversion setup step; it
 * only supplies the constructors that native allocation and nib loading call.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("BatchActionConvertToPuttyRebexSetupView")]
	public class BatchActionConvertToPuttyRebexSetupView : BaseView
	{
		#region Constructors

		public BatchActionConvertToPuttyRebexSetupView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public BatchActionConvertToPuttyRebexSetupView(NSCoder coder) : base(coder)
		{
		}

		#endregion

		private void ReleaseDesignerOutlets()
		{
		}
	}
}
