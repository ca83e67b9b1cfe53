/*
 * Native-backed view class for the backup history screen; it forwards its two native constructors
 * to BaseView and holds no outlets.
 */
using AppKit;
using Foundation;
using ObjCRuntime;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Foundation.Register ("BackupHistoryView")]
	public class BackupHistoryView : BaseView
	{
		public BackupHistoryView (NativeHandle handle) : base (handle)
		{

		}

		[Export ("initWithCoder:")]
		public BackupHistoryView (NSCoder coder) : base (coder)
		{	
		}

		private void ReleaseDesignerOutlets()
		{
		}
	}
}
