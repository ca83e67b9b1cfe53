/*
 * Carries one site entry for the browser linker: name, domain, login, password, icon, optional
 * script, and the HTML element names for username, password, domain and submit. It has no logic,
 * and every property starts null.
 */
using System.Diagnostics.CodeAnalysis;

namespace Daldevel.RemoteDesktopManager.Business
{
	public class HttpBrowserLinkerResponseEntry
	{
		public HttpBrowserLinkerResponseEntry(){}

		public string CustomJavascript { get; set; }
		public string Domain { get; set; }
		public string DomainHtmlElementName { get; set; }
		public string Icon { get; set; }
		public string Login { get; set; }
		public bool MustRetrievePassword { get; set; }
		public string Name { get; set; }
		public string Password { get; set; }
		public string PasswordHtmlElementName { get; set; }
		public string SubmitHtmlElementName { get; set; }
		public string UsernameHtmlElementName { get; set; }
		public string Uuid { get; set; }
	}
}
