using System.CodeDom.Compiler;
using AppKit;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	partial class CustomVariablesGeneralPreferencesView
	{
		void ReleaseDesignerOutlets ()
        {
        }
	}
}
