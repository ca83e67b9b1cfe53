using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class SpiceworksSelectGroup
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
