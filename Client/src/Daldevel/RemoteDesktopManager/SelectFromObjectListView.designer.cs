// WARNING


using System.CodeDom.Compiler;
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SelectFromObjectListView")]
	partial class SelectFromObjectListView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
