using System.Collections.Generic;
using System.Windows.Forms;
using Client;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
	/// <summary>
	/// The off-boarding prompt (OffBoardingManager's first step) runs 021's OffBoardingViewController in the dialog
	/// sheet and hands on what the user chose.
	/// </summary>
	public partial class UIService
	{
		public IOffboardingResult ShowOffBoardingPrompt(UserEntity userEntity, bool isOffboardingSupported)
		{
			var controller = new OffBoardingViewController(EngineCurrencyManager.CurrentUIEngine, userEntity, isOffboardingSupported);

			if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
			{
				return new OffBoardingResult { Canceled = true };
			}

			return new OffBoardingResult
			{
				Canceled = false,
				TransferVault = controller.TransferUserVault,
				VaultName = controller.VaultName,
				VaultOwnerID = controller.VaultOwnerUsersAndRolesIDs,
				VaultOwnerName = controller.VaultOwnerUsersAndRoles
			};
		}

		private class OffBoardingResult : IOffboardingResult
		{
			public bool Canceled { get; set; }
			public bool TransferVault { get; set; }
			public string VaultName { get; set; }
			public List<string> VaultOwnerName { get; set; }
			public List<string> VaultOwnerID { get; set; }
		}
	}
}
