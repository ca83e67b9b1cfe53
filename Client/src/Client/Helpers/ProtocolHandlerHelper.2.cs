/*
 * Opens mailto and Skype call URIs with xdg-open and ignores any failure to launch.
 */
using System;
using System.Diagnostics;

namespace Client.Helpers
{
	public static class ProtocolHandlerHelper
    {
		public static void MailTo(string email, string subject, string body)
		{
			var queryString = string.Empty;

			if (!String.IsNullOrEmpty(subject))
			{
				queryString += "subject=" + Uri.EscapeDataString(subject);
			}

			if (!String.IsNullOrEmpty(body))
			{
				if (!String.IsNullOrEmpty(queryString))
					queryString += "&";
				queryString += "body=" + Uri.EscapeDataString(body);
			}

			// Subject and body are percent-encoded and joined with &, e.g. subject Hi there and
			// body x give subject=Hi%20there&body=x. With neither, the link ends in a bare ?.
			string urlToMailLink = "mailto:" + email + "?" + queryString;

			try
			{
				Process.Start("xdg-open", new[] { urlToMailLink });
			}
			catch
			{ }
		}

		public static void Skype(string skypeID)
		{
			var url = string.Format("skype:{0}?call", Uri.EscapeDataString(skypeID));
			try
			{
				Process.Start("xdg-open", new[] { url });
			}
			catch
			{ }
		}
	}
}
