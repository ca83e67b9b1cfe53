using Foundation;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SelectTeamPassEntryView")]
	partial class SelectTeamPassEntryView
	{
		
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
