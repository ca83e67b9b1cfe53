using Foundation;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("TeamPassMyAccountSettingsView")]
	partial class TeamPassMyAccountSettingsView
	{
		
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
