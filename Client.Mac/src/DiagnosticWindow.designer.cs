using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("DiagnosticWindow")]
	partial class DiagnosticWindow
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
