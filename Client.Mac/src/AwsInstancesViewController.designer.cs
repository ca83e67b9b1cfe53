namespace Daldevel.RemoteDesktopManager
{
	partial class AwsInstancesViewController
	{
		[Foundation.Outlet]
		AppKit.NSArrayController acInstances { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (acInstances != null)
			{
				acInstances.Dispose ();
				acInstances = null;
			}
		}
	}
}
