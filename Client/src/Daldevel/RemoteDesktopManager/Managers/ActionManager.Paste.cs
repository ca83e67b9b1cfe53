using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public static partial class ActionManager
	{
		/// <summary>
		/// Sends the local clipboard to the remote machine of the entry's open VNC-like session (ARD, VMRC, Intel AMT
		/// views); does nothing when the entry has no such view open.
		/// </summary>
		public static void PasteToVNCDistantMachine(Connection connection)
		{
			(EmbeddedViewManager.GetEmbeddedView(connection) as IVNCView)?.PasteToDistantClipboard();
		}
	}
}
