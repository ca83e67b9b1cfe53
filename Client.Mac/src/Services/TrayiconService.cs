/*
 * Exposes tray icon visibility as a property that reads and writes TrayiconManager.Visible
 * directly, keeping no copy of its own.
 */
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
	public class TrayiconService : ITrayiconService
	{
		#region Constructor

		public TrayiconService()
		{
		}

		#endregion

		#region IService Implementation

		public string ServiceName
		{
			get { return "TrayiconService"; }
		}

		
		public bool Visible
		{
			get { return TrayiconManager.Visible; }
			set { TrayiconManager.Visible = value; }
		}

		#endregion

	}
}
