using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class SelectGoToAssistCompanyView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
