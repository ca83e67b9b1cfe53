using System.Windows.Forms;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
	/// <summary>
	/// The IUIService members whose macOS screen stands among 021's view controllers: each runs that screen in the
	/// dialog sheet and reads its choice back.
	/// </summary>
	public partial class UIService
	{
		/// <summary>
		/// On cancel SelectedHost is an empty string and SelectedConnection is left unset.
		/// </summary>
		public ICyberArkHostResult ShowCyberArkSelectHost(Connection[] connections, string[] remoteMachines = null, bool accessRestrictedToRemoteMachines = false)
		{
			var select = new SelectCyberArkHostViewController(EngineCurrencyManager.CurrentUIEngine, remoteMachines, accessRestrictedToRemoteMachines);
			select.LoadConnectionList(connections);

			if (DialogHelper.RunSheetForController(select) != DialogResult.OK)
			{
				return new CyberArkHost { Canceled = true, SelectedHost = string.Empty };
			}

			return new CyberArkHost { Canceled = false, SelectedHost = select.SelectedHost, SelectedConnection = select.SelectedConnection };
		}

		private class CyberArkHost : ICyberArkHostResult
		{
			public bool Canceled { get; set; }

			public Connection SelectedConnection { get; set; }

			public string SelectedHost { get; set; }
		}
	}
}
