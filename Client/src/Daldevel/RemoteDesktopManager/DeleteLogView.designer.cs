using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("DeleteLogView")]
	partial class DeleteLogView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
