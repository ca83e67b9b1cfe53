using System.Windows.Forms;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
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

		/// <summary>
		/// On OK the vault owners' names and IDs are read together, in the order the owner browser gave them.
		/// </summary>
		public IOffboardingResult ShowOffBoardingPrompt(UserEntity userEntity, bool isOffboardingSupported)
		{
			var prompt = new OffBoardingViewController(EngineCurrencyManager.CurrentUIEngine, userEntity, isOffboardingSupported);

			if (DialogHelper.RunSheetForController(prompt) != DialogResult.OK)
			{
				return new OffBoardingResult { Canceled = true };
			}

			return new OffBoardingResult
			{
				Canceled = false,
				TransferVault = prompt.TransferUserVault,
				VaultName = prompt.VaultName,
				VaultOwnerID = prompt.VaultOwnerUsersAndRolesIDs,
				VaultOwnerName = prompt.VaultOwnerUsersAndRoles
			};
		}

		private class OffBoardingResult : IOffboardingResult
		{
			public bool Canceled { get; set; }

			public bool TransferVault { get; set; }

			public string VaultName { get; set; }

			public List<string> VaultOwnerName { get; set; } = new();

			public List<string> VaultOwnerID { get; set; } = new();
		}

		private class CyberArkHost : ICyberArkHostResult
		{
			public bool Canceled { get; set; }

			public Connection SelectedConnection { get; set; }

			public string SelectedHost { get; set; }
		}
	}
}
