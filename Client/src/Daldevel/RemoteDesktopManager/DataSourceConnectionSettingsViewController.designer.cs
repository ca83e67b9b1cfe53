using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class DataSourceConnectionSettingsViewController
	{
		[Action("butBrowseClick:")]
		partial void butBrowseClick(Foundation.NSObject sender);

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
