using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class ConnectionSessionToolView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
