#pragma warning disable 1591

using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class CredentialSelectionView
	{
		
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
#pragma warning restore 1591
