namespace Daldevel.RemoteDesktopManager
{
	[Foundation.Register ("AwsInstancesView")]
	partial class AwsInstancesView
	{
		
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
