/*
 * Builds Gravatar avatar URLs for e-mail addresses, then downloads and caches the images they
 * point to. GetGravatarUrl hashes the lowercased address with MD5. It adds a fallback avatar URL
 * made from the display name's initials and a background colour chosen from
 * AvatarBackgroundColors, so an address without a Gravatar still gets a lettered image.
 * GetGravatar and GetGravatarAsync share one cache keyed by URL and guarded by locking the
 * dictionary itself. They return null when avatars are disabled, internet access is not allowed or
 * the download fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

using Image = Daldevel.Drawing.Image;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class GravatarManager
    {
        /// <summary>
        /// The unscaled size used when no size is given; GetGravatarUrl scales it with DpiManager
        /// before putting it in the URL.
        /// </summary>
        public static int DefaultSize { get; private set; }

        static GravatarManager()
        {
            DefaultSize = 80;
        }

        public static bool EnableAllGravatar => !OptionManager.Options.DisableAllGravatar;

        /// <summary>
        /// With an RDMS data source that has server info, the server must also enable Gravatar;
        /// otherwise only the two local options decide.
        /// </summary>
        public static bool EnableUserGravatar
        {
            get
            {
                var rdms = ConnectionManager.DataSource as RDMSConnectionDataSource;
                if (rdms?.ServerInfo != null)
                {
                    return rdms.ServerInfo.EnableGravatar && !OptionManager.Options.DisableUserGravatar && !OptionManager.Options.DisableAllGravatar;
                }

                return !OptionManager.Options.DisableUserGravatar && !OptionManager.Options.DisableAllGravatar;
            }
        }

        public static readonly string[] AvatarBackgroundColors =
        {
            "1abc9c", "2ecc71", "3498db", "9b59b6", "34495e",
            "16a085", "27ae60", "2980b9", "8e44ad", "2c3e50",
            "f1c40f", "e67e22", "e74c3c", "95a5a6", "f39c12",
            "d35400", "c0392b", "7f8c8d"
        };

        /// <summary>
        /// Keyed by the full avatar URL, which includes the scaled size and the fallback initials,
        /// so one address can have several entries. Nothing here removes entries, and failures are
        /// never stored, so a failed download is tried again on the next call.
        /// </summary>
        private static readonly Dictionary<string, Image> cache = new Dictionary<string, Image>();

        public static Image GetGravatar(string email, string displayName = null)
        {
            if (string.IsNullOrEmpty(email) || !EnableAllGravatar)
            {
                return null;
            }

            var url = GetGravatarUrl(email, displayName);

            // The lookup and the insert each take the lock separately, which leaves the download
            // outside the lock so other callers are not blocked.
            lock (cache)
            {
                if (cache.TryGetValue(url, out var result))
                {
                    return result;
                }
            }

            if (!SystemManager.AllowInternetAccess)
            {
                return null;
            }

            try
            {
                // Result blocks the calling thread until the download finishes. Any failure,
                // wrapped in an AggregateException or not, lands in the catch below and yields
                // null.
                var stream = WebBrowserManager.HttpClient.GetStreamAsync(url).Result;
                var gravatar = Image.FromStream(stream);

                lock (cache)
                {
                    // Another caller may have cached the same URL during the download. The newer
                    // image is then discarded and the cached one returned, so every caller gets
                    // the same instance.
                    if (cache.TryGetValue(url, out var result))
                    {
                        gravatar.Dispose();
                        stream.Dispose();
                        return result;
                    }

                    cache.Add(url, gravatar);
                }

                return gravatar;
            }
            catch(Exception ex) 
            {
                LogManager.LogDebug(ex);
                return null;
            }
        }

        /// <summary>
        /// Same lookup, download and race handling as GetGravatar, but the download is awaited
        /// instead of blocking.
        /// </summary>
        public static async Task<Image> GetGravatarAsync(string email, string displayName = null)
        {
            if (string.IsNullOrEmpty(email) || !EnableAllGravatar)
            {
                return null;
            }

            var url = GetGravatarUrl(email, displayName);

            lock (cache)
            {
                if (cache.TryGetValue(url, out var result))
                {
                    return result;
                }
            }

            if (!SystemManager.AllowInternetAccess)
            {
                return null;
            }

            try
            {
                var stream = await WebBrowserManager.HttpClient.GetStreamAsync(url);
                var gravatar = Image.FromStream(stream);

                lock (cache)
                {
                    if (cache.TryGetValue(url, out var result))
                    {
                        gravatar.Dispose();
                        stream.Dispose();
                        return result;
                    }

                    cache.Add(url, gravatar);
                }

                return gravatar;
            }
            catch(Exception ex)
            {
                LogManager.LogDebug(ex);
                return null;
            }
        }

        private static string GenerateMD5(string email)
        {
            // Bytes are taken as ASCII, so any non-ASCII character becomes '?' before hashing. The
            // hash is written as 32 lowercase hex digits without dashes.
            var hash = MD5.HashData(Encoding.ASCII.GetBytes(email));
            return BitConverter.ToString(hash).ToLower().Replace("-", string.Empty);
        }

        private static string GetDefaultGravatarUrl(string displayName, int size)
        {
            var escapedDisplayName = Uri.EscapeDataString(displayName);
            // The colour index is the sum of the name's character codes modulo the palette length.
            // For "JD", 74 + 68 = 142 and 142 % 18 = 16, which picks the seventeenth colour, so
            // the same initials always get the same colour.
            var background = AvatarBackgroundColors[displayName.Sum(x => (int)x) % AvatarBackgroundColors.Length];
            var color = "fff";

            // The fallback service address is already percent-encoded because it travels as the d
            // query parameter of the Gravatar URL.
            return $"https%3A%2F%2Fui-avatars.com%2Fapi%2F/{escapedDisplayName}/{size}/{background}/{color}";
        }

        private static string GetGravatarUrl(string email, string displayName = null, int size = 0)
        {
            if (string.IsNullOrEmpty(email))
            {
                return null;
            }

            if (string.IsNullOrEmpty(displayName))
            {
                displayName = email;
                
                displayName = displayName?.Substring(0, Math.Min(2, displayName.Length));
            }
            else
            {
                displayName = GetInitials(displayName);
            }

            if (size <= 0)
            {
                size = DefaultSize;
            }

            size = DpiManager.ScaleSize(size);

            // Lowercasing before hashing makes differently cased spellings of an address map to
            // the same avatar.
            var hash = GenerateMD5(email.ToLowerInvariant()); // Ensure lowercase
            var defaultImage = GetDefaultGravatarUrl(displayName, size);

            return $"https://secure.gravatar.com/avatar/{hash}?s={size}&d={defaultImage}";
        }

        /// <summary>
        /// Splits on spaces only. "Ada King Lovelace" gives "AKL", the single word "Plato" gives
        /// "Pl", and blank input gives an empty string.
        /// </summary>
        private static string GetInitials(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return "";
            }

            var names = name.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            // If only one name, take up to 2 characters
            if (names.Length == 1)
            {
                return new string(names[0].Take(2).ToArray());
            }

            // If multiple names, take the first character of each name
            return new string(names.Select(w => w[0]).ToArray());
        }
    }
}
