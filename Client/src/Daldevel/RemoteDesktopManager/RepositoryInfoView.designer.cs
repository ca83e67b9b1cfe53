// WARNING


using System.CodeDom.Compiler;
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("RepositoryInfoView")]
	partial class RepositoryInfoView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
