using AppKit;
using CoreGraphics;
using Foundation;

namespace Daldevel.RemoteDesktopManager.Forms
{
	//This interface is not actually implemented in a class - but because the setup of the vnc view happens inside the generic container this is what is needed to be able to call functions on it
	public interface IVNCView
	{
		//paste the local computers clipboard to the remote
		void PasteToDistantClipboard();
	}
}
