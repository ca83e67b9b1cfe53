using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class PlayListMultiSourceSelectionView
	{
		void ReleaseDesignerOutlets()
		{
		}
	}
}
