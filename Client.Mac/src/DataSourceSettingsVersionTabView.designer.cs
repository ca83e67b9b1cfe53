using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class DataSourceSettingsVersionTabView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
