/*
 * A view controller for a folder item, loaded from the FolderViewController interface file, that
 * exposes its image, label and highlight box outlets through Image, Text and Box. The setters of
 * those three properties discard their values, so the outlets can only be set by the interface
 * file. Selected is a plain flag with no effect on the outlets. ReleaseDesignerOutlets disposes
 * each outlet that is set and clears it, so calling it again is harmless.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;

	using AppKit;
	using Foundation;

	using Client;
	using Client.Controls;
    using Client.Managers;

	using RemoteDesktopManager.Business;
	using Client.Sln;

	[Register("FolderViewController")]
	public class FolderViewController : NSViewController
	{
		public FolderViewController(IntPtr handle) : base(handle)
		{
			
		}

		[Export("initWithCoder:")]
		public FolderViewController(NSCoder coder) : base(coder)
		{
			
		}

		/// <summary>
		/// Loads the view from the FolderViewController interface file in the main bundle.
		/// </summary>
		public FolderViewController() : base("FolderViewController", NSBundle.MainBundle)
		{

		}

		[Outlet]
		private SelectionHighlightBox highBox { get; set; }

		[Outlet]
		private NSImageView imageFolder { get; set; }

		[Outlet]
		private NSTextField labelFolder { get; set; }

		private void ReleaseDesignerOutlets()
		{
			if (imageFolder != null)
			{
				imageFolder.Dispose();
				imageFolder = null;
			}

			if (labelFolder != null)
			{
				labelFolder.Dispose();
				labelFolder = null;
			}

			if (highBox != null)
			{
				highBox.Dispose();
				highBox = null;
			}
		}
		
		public NSTextField Text
		{
			get { return labelFolder; }
			set { }
		}

		public NSImageView Image
		{
			get { return imageFolder; }
			set { }
		}

		public SelectionHighlightBox Box
		{
			get { return highBox; }
			set { }
		}

		public bool Selected { get; set; }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
		}
	}
}
