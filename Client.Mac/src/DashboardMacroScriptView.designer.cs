// WARNING
//
// This file has been generated automatically by Visual Studio for Mac.
// It will be regenerated with the compiler requirements of the selected platform.

#pragma warning disable 169
#pragma warning disable 108

namespace Daldevel.RemoteDesktopManager
{
	[global::Foundation.Register ("DashboardMacroScriptView")]
	public partial class DashboardMacroScriptView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
