#pragma warning disable 1591

namespace Daldevel.RemoteDesktopManager
{
	partial class RDMOLoginView
	{
		
		void ReleaseDesignerOutlets()
		{
		}
	}
}
#pragma warning restore 1591
