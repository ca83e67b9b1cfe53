using Foundation;
using System.CodeDom.Compiler;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("CustomVariableOptionEditorView")]
	partial class CustomVariableOptionEditorView
	{
		void ReleaseDesignerOutlets ()
        {

		}
	}
}
