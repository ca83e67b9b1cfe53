/*
 * Declares the natively registered view that the backup restore controller casts its view to,
 * adding no behaviour beyond BaseView's handle and coder constructors.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RDMOBackupRestoreView")]
	public class RDMOBackupRestoreView : BaseView
	{
		#region Properties 

		#endregion

		#region Constructors

		public RDMOBackupRestoreView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public RDMOBackupRestoreView(NSCoder coder) : base(coder)
		{
		}

		#endregion

		void ReleaseDesignerOutlets()
		{
		}
	}
}
