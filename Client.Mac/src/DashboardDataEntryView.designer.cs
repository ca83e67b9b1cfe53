using Foundation;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("DashboardDataEntryView")]
	partial class DashboardDataEntryView
	{
		
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
