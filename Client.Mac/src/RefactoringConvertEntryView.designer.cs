// WARNING
//
// This file has been generated automatically by MonoDevelop to store outlets and
// actions made in the UI designer.  If it is removed, they will be lost.
// Manual changes to this file may not be handled correctly.
//
using Foundation;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
	partial class RefactoringConvertEntryView
	{
		
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
