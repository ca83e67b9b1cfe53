#pragma warning disable 1591

using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class ChangePasswordView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
