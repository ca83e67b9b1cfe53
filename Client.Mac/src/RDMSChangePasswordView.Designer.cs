using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RDMSChangePasswordView")]
	partial class RDMSChangePasswordView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
