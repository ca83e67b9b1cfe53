// WARNING
//
// This file has been generated automatically by Visual Studio from the outlets and
// actions declared in your storyboard file.
// Manual changes to this file will not be maintained.
//
using Foundation;
using System.CodeDom.Compiler;


namespace Daldevel.RemoteDesktopManager
{
	[Register ("RefactoringExtractCredentialEntryView")]
	partial class RefactoringExtractCredentialEntryView
	{
		[GeneratedCode ("iOS Designer", "1.0")]
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
