using Foundation;
using System.CodeDom.Compiler;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	partial class CustomVariableOptionEditorView
	{
		void ReleaseDesignerOutlets ()
        {

		}
	}
}
