// WARNING
//
// This file has been generated automatically by MonoDevelop to store outlets and
// actions made in the Xcode designer. If it is removed, MonoDevelop will not be able to track
// outlets or event handlers which were connected to your Xcode designer.
// Changes in this file may be lost when the project is rebuilt.

using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
	partial class ContactCredentialsView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
