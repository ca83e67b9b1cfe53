namespace Daldevel.RemoteDesktopManager.Services
{
	public interface IPAMService : IService
	{
		(string username, string password) SelectPamCredentialFromPrompt();
	}
}
