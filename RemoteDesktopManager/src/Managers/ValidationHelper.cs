using System;
using System.Net.Mail;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Checks the form of values: email addresses and links.
    /// </summary>
    public static class ValidationHelper
    {
        public static bool IsValidEmail(string value)
        {
            return !string.IsNullOrWhiteSpace(value) && MailAddress.TryCreate(value, out var address) && address.Address == value.Trim();
        }

        /// <summary>
        /// A well-formed absolute link.
        /// </summary>
        public static bool IsValidWebUrl(string value) => IsValidWebUrl(value, UriKind.Absolute);

        /// <summary>
        /// A well-formed link of the given kind, its reserved characters escaped (any scheme: the
        /// protocol handler checks its own links with it).
        /// </summary>
        public static bool IsValidWebUrl(string value, UriKind uriKind)
        {
            return !string.IsNullOrEmpty(value) && Uri.IsWellFormedUriString(value, uriKind);
        }

        /// <summary>
        /// IsValidWebUrl that tells the user when the link is not valid.
        /// </summary>
        public static bool IsValidWebUrlWithMessage(this string value)
        {
            if (IsValidWebUrl(value))
            {
                return true;
            }

            UIManager.ShowErrorMessage(Properties.MsgResources.InvalidUrl);
            return false;
        }
    }
}
