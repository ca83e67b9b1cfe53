namespace Daldevel.RemoteDesktopManager
{
	partial class AwsImagesViewController
	{
		[Foundation.Outlet]
		AppKit.NSArrayController acImages { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (acImages != null)
			{
				acImages.Dispose ();
				acImages = null;
			}
		}
	}
}
