using AppKit;
using CoreGraphics;
using Foundation;

namespace Daldevel.RemoteDesktopManager.Forms
{
	//This interface is not acually implemented in a class - but because the setup of the ard view happens inside the generic container this is what is needed to be able to call functions on it
	public interface IARDView
	{
		//asks for updates of remote clipboard
		void RequestDistantClipboard();
	}
}
