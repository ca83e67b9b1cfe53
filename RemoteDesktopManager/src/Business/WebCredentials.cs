/*
 * Plain holder for a domain, login and password, with no logic and excluded from code coverage.
 */
using System.Diagnostics.CodeAnalysis;

namespace Daldevel.RemoteDesktopManager.Business
{
	[ExcludeFromCodeCoverage]
	public class WebCredentials
	{
		public WebCredentials()
		{

		}

		public string Domain { get; set; }
		public string Login { get; set; }
		public string Password { get; set; }
	}
}
