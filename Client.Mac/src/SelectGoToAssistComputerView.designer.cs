using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class SelectGoToAssistComputerView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
