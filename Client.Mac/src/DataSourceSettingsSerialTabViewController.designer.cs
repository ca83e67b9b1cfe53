using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class DataSourceSettingsSerialTabViewController
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
