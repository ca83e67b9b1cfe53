/*
 * Exposes PAM credential selection as a service, handing the prompt and its username and password
 * pair straight to PAMManager.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager
{
	public class PAMService : IPAMService, IService
	{
		public string ServiceName => StringTable.Get(113194);

		public (string username, string password) SelectPamCredentialFromPrompt()
		{
			return PAMManager.SelectPAMCredentialFromPrompt();
		}
	}
}
