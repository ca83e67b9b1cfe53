using CoreGraphics;
using Foundation;
using ObjCRuntime;
using SpinnerImages;

namespace Daldevel.RemoteDesktopManager
{
	partial class TemporaryAccessRequestViewController
	{
		[Outlet]
		private Client.HeaderView hvHeader { get; set; }


		void ReleaseDesignerOutlets ()
		{
			if (hvHeader != null) {
				hvHeader.Dispose ();
				hvHeader = null;
			}
		}
	}
}
