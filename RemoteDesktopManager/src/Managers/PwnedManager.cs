using System;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Checks a password against the Have I Been Pwned breach list by range: only the first five
    /// characters of its SHA-1 hash leave the machine.
    /// </summary>
    public static class PwnedManager
    {
        private const string RangeUrl = "https://api.pwnedpasswords.com/range/";

        /// <summary>
        /// How many times the password appears in the breach list (0 when it is not in it); null for an empty
        /// password or when the list can't be read.
        /// </summary>
        public static int? GetAppearanceCount(string password)
        {
            if (string.IsNullOrEmpty(password))
                return null;

            var hash = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(password)));
            try
            {
                using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
                var lines = client.GetStringAsync(RangeUrl + hash.Substring(0, 5)).GetAwaiter().GetResult().Split('\n');
                var suffix = hash.Substring(5) + ":";
                var line = lines.FirstOrDefault(l => l.StartsWith(suffix, StringComparison.OrdinalIgnoreCase));
                return line == null ? 0 : int.TryParse(line.Substring(suffix.Length).Trim(), out var count) ? count : null;
            }
            catch (Exception ex) when (ex is TaskCanceledException || ex is HttpRequestException)
            {
                LogManager.LogDebug(ex);
                return null;
            }
        }

        public static PasswordPwnedResult IsPasswordPwned(string password)
        {
            if (string.IsNullOrEmpty(password))
                return PasswordPwnedResult.NotChecked;

            var hash = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(password)));
            try
            {
                using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
                var lines = client.GetStringAsync(RangeUrl + hash.Substring(0, 5)).GetAwaiter().GetResult().Split('\n');
                var suffix = hash.Substring(5) + ":";
                return lines.Any(l => l.StartsWith(suffix, StringComparison.OrdinalIgnoreCase)) ? PasswordPwnedResult.Pwned : PasswordPwnedResult.Good;
            }
            catch (TaskCanceledException)
            {
                return PasswordPwnedResult.Timeout;
            }
            catch (HttpRequestException ex)
            {
                LogManager.LogDebug(ex);
                return PasswordPwnedResult.Error;
            }
        }
    }
}
