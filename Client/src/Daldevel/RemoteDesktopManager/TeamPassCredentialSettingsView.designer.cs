using Foundation;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("TeamPassCredentialSettingsView")]
	public partial class TeamPassCredentialSettingsView
	{
		
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
