/*
 * Native-backed view for the backup note dialog; it forwards both native constructors to BaseView
 * and declares no outlets.
 */
using AppKit;
using Foundation;
using ObjCRuntime;

using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Foundation.Register ("BackupNoteView")]
	public class BackupNoteView : BaseView
	{
		public BackupNoteView (NativeHandle handle) : base (handle)
		{

		}

		[Export ("initWithCoder:")]
		public BackupNoteView(NSCoder coder) : base (coder)
		{
		}

		private void ReleaseDesignerOutlets()
		{

		}
	}
}
