using Foundation;
using AppKit;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("DataSourceConnectionSettingsView")]
	partial class DataSourceConnectionSettingsView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
