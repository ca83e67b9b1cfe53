using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("PackDataSourceView")]
	partial class PackDataSourceView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
