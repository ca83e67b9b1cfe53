using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class EditOtherValueView
	{
		void ReleaseDesignerOutlets()
		{
		}
	}
}
