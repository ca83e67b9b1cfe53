namespace Daldevel.RemoteDesktopManager {
	partial class CmdGeneralTabViewController {
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
