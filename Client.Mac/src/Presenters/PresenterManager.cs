using Daldevel.RemoteDesktopManager.Forms;

namespace Daldevel.RemoteDesktopManager.Presenters
{
	/// <summary>
	/// The presentation side of the main window, as the filter menu reaches it: the window itself (GlobalManager
	/// holds it) and the refilter of its entry list.
	/// </summary>
	public static class PresenterManager
	{
		public static IMainFormMac MainForm => GlobalManager.MainForm;

		/// <summary>
		/// Matches the filter again after a setting of what it matches has changed. forceSessionUpdate reloads the
		/// entry list even though the filter text is unchanged; resetFilterTimer has no typing delay to restart here.
		/// </summary>
		public static void ApplyFilter(bool resetFilterTimer = false, bool forceSessionUpdate = false)
		{
			if (forceSessionUpdate)
			{
				MainForm?.RefreshViewForce();
			}
		}
	}
}
