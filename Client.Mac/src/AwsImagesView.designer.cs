namespace Daldevel.RemoteDesktopManager
{
	[Foundation.Register ("AwsImagesView")]
	partial class AwsImagesView
	{
		
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
