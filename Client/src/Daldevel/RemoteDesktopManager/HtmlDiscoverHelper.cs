using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using HtmlAgilityPack;
using WebKit;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Finds a login page's HTML controls (the web login tab's "Discover"): the user name input is the text input
	/// just before the first password input (else the first text input, or an email input when the user name is an
	/// email), the password input the first password input, the form the one enclosing them, and the
	/// submit candidates the page's submit inputs and buttons. A control is named by its id, else by its name.
	/// </summary>
	public static class HtmlDiscoverHelper
	{
		public class DiscoverResult
		{
			public bool Discovered { get; set; }
			public string UserNameControlId { get; set; } = string.Empty;
			public string PasswordControlId { get; set; } = string.Empty;
			public string FormId { get; set; } = string.Empty;
			public string SubmitControlId { get; set; } = string.Empty;
			public string[] SubmitControlIds { get; set; } = Array.Empty<string>();
		}

		/// <summary>
		/// Reads the frame's loaded page (html, when given, instead). The entry is left as it is: the caller writes
		/// the result into it.
		/// </summary>
		public static DiscoverResult Discover(WebFrame frame, Connection connection, string html, bool userNameAsEmail)
		{
			var doc = new HtmlDocument();
			doc.LoadHtml(html ?? NSString.FromData(frame?.DataSource?.Data, NSStringEncoding.UTF8)?.ToString() ?? string.Empty);

			var inputs = doc.DocumentNode.Descendants("input").Where(i => !string.Equals(i.GetAttributeValue("type", null), "hidden", StringComparison.OrdinalIgnoreCase)).ToList();
			var passwords = inputs.Where(i => TypeIs(i, "password")).ToList();
			var users = inputs.Where(i => TypeIs(i, "text") || (userNameAsEmail && TypeIs(i, "email"))).ToList();
			var firstPassword = passwords.FirstOrDefault();
			var userName = firstPassword == null ? users.FirstOrDefault() : users.LastOrDefault(u => u.StreamPosition < firstPassword.StreamPosition) ?? users.FirstOrDefault();

			var submits = doc.DocumentNode.Descendants().Where(n => (n.Name == "input" || n.Name == "button") && TypeIs(n, "submit"))
				.Select(ControlId).Where(id => !string.IsNullOrEmpty(id)).ToArray();

			var result = new DiscoverResult { SubmitControlIds = submits, SubmitControlId = submits.FirstOrDefault() ?? string.Empty };
			var found = userName ?? firstPassword;
			if (found == null)
			{
				return result;
			}

			result.Discovered = true;
			result.UserNameControlId = ControlId(userName);
			result.PasswordControlId = ControlId(firstPassword);
			result.FormId = ControlId(found.Ancestors("form").FirstOrDefault());
			return result;
		}

		private static bool TypeIs(HtmlNode node, string type) => string.Equals(node.GetAttributeValue("type", null), type, StringComparison.OrdinalIgnoreCase);

		private static string ControlId(HtmlNode node) => node == null ? string.Empty : !string.IsNullOrEmpty(node.Id) ? node.Id : node.GetAttributeValue("name", string.Empty);
	}
}
