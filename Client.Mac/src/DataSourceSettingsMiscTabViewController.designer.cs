namespace Daldevel.RemoteDesktopManager
{
	using Foundation;

	using System.CodeDom.Compiler;

	partial class DataSourceSettingsMiscTabViewController
	{
		[Outlet]
		AppKit.NSTextField txtTagsList { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (txtTagsList != null) {
				txtTagsList.Dispose ();
				txtTagsList = null;
			}
		}
	}
}
