namespace Daldevel.RemoteDesktopManager
{
	[Foundation.Register ("AwsKeyPairsView")]
	partial class AwsKeyPairsView
	{
		
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
