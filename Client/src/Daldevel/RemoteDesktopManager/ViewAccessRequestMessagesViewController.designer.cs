using Foundation;
using System.CodeDom.Compiler;

// ReSharper disable All

namespace Daldevel.RemoteDesktopManager
{
	partial class ViewAccessRequestMessagesViewController
	{
		[Outlet]
		Client.HeaderView hvHeader { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (hvHeader != null) {
				hvHeader.Dispose ();
				hvHeader = null;
			}
		}
	}
}
