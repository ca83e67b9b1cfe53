/*
 * A view registered for interface files whose Text property returns the labelFolder outlet. The
 * Text setter discards its value, so assignments to Text do not change which field is returned.
 * ReleaseDesignerOutlets disposes the outlet and clears it.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;

	using Foundation;
	using AppKit;

	using RemoteDesktopManager.Business;

	[Register("FolderView")]
	public class FolderView : NSView
	{
		public FolderView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public FolderView(NSCoder coder) : base(coder)
		{
		}

		public FolderView()
		{
			Text = new NSTextField();
			Text = labelFolder;
		}
		
		public NSTextField Text
		{
			get { return labelFolder; }
			set { }
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			Text = labelFolder;
		}

		[Outlet]
		private NSTextField labelFolder { get; set; }

		private void ReleaseDesignerOutlets()
		{
			// The null check means a second call does nothing.
			if (labelFolder != null)
			{
				labelFolder.Dispose();
				labelFolder = null;
			}
		}
	}
}
