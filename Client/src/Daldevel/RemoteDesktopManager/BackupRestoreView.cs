/*
 * Native-backed view class registered as BackupRestoreView; it forwards both native constructors
 * to BaseView and has no outlets to release.
 */
using AppKit;
using Foundation;
using ObjCRuntime;

using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Foundation.Register ("BackupRestoreView")]
	public class BackupRestoreView : BaseView
	{
        public BackupRestoreView (NativeHandle handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public BackupRestoreView(NSCoder coder) : base (coder)
        {
        }

        private void ReleaseDesignerOutlets()
		{
		}
	}
}
