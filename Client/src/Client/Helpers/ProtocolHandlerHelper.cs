/*
 * Opens mail, Skype and phone links with the desktop's default handler through xdg-open. Each
 * method builds a URI from its arguments, and any failure to start the process is swallowed
 * silently.
 */
using System;
using System.Diagnostics;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Helpers
{
    public static class ProtocolHandlerHelper
    {
        /// <summary>
        /// The email address is inserted unescaped, while subject and body are percent-encoded,
        /// e.g. subject "Hi there" and body "A&amp;B" give
        /// "mailto:x?subject=Hi%20there&amp;body=A%26B". With neither, the URI ends with a bare
        /// "?".
        /// </summary>
        public static void MailTo(string email, string subject, string body)
        {
            var requestURI = string.Empty;

            if (!string.IsNullOrEmpty(subject))
            {
                requestURI += "subject=" + Uri.EscapeDataString(subject);
            }

            if (!string.IsNullOrEmpty(body))
            {
                if (!string.IsNullOrEmpty(requestURI))
                {
                    requestURI += "&";
                }

                requestURI += "body=" + Uri.EscapeDataString(body);
            }

            var handlerString = $"mailto:{email}?{requestURI}";

            try
            {               
                // Passing the URI as a separate argument avoids shell quoting of the query string.
                Process.Start("xdg-open", new[] { handlerString });
            }
            catch 
            {
            }
        }

        public static void Skype(string skypeID)
        {
            // EscapeUriString encodes spaces and other characters not allowed in a URI but leaves
            // reserved ones such as "?" and "&" as they are.
            var handlerString = $"skype:{Uri.EscapeUriString(skypeID)}?call";

            try
            {
                Process.Start("xdg-open", handlerString);
            }
            catch 
            {
            }
        }

        public static void Tel(string phoneNumber)
        {
            var handlerString = $"callto:{Uri.EscapeUriString(phoneNumber)}";

            try
            {
                Process.Start("xdg-open", handlerString);
            }
            catch 
            {
            }
        }
    }
}
