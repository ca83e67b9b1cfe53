using System;
using Daldevel.Protocols;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Text helpers the macOS controllers call on plain strings.
    /// </summary>
    public static class TextExtensions
    {
        /// <summary>
        /// The text as the protocol engines' obfuscated string; null stays null.
        /// </summary>
        public static SecretString ToSecretString(this string value)
        {
            return SecretStringUtils.FromString(value);
        }

        /// <summary>
        /// The text escaped for use inside a URL (its query or path parts); null gives an empty string.
        /// </summary>
        public static string EncodeURL(this string value)
        {
            return Uri.EscapeDataString(value ?? string.Empty);
        }
    }
}
