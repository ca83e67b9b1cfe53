using System.CodeDom.Compiler;
using AppKit;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("CustomVariablesGeneralPreferencesView")]
	partial class CustomVariablesGeneralPreferencesView
	{
		void ReleaseDesignerOutlets ()
        {
        }
	}
}
