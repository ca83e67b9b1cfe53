#pragma warning disable 1591

namespace Daldevel.RemoteDesktopManager
{
	partial class LastPassPassphraseView
	{
		
		void ReleaseDesignerOutlets()
		{
		}
	}
}
#pragma warning restore 1591
