using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("EmbeddedViewLogFileView")]
	partial class EmbeddedViewLogFileView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
