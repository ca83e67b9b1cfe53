using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Core;
using Daldevel.Cryptography;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using PasswordManagerAccess.Kdbx;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Reads the entries of a KeePass database, from a file or from a URL, and lets the user pick one.
    /// The password of each database opened here is kept for the session, encrypted, in PasswordCache.
    /// </summary>
    public static class KeePassManager
    {
        private static readonly byte[] PasswordCacheKey = Encoding.UTF8.GetBytes("KEEPASS_PASSWORD_CACHE_KEY");

        /// <summary>The encrypted password of each database opened in this session, by its path or URL.</summary>
        public static Dictionary<string, byte[]> PasswordCache { get; } = new Dictionary<string, byte[]>();

        /// <summary>Downloads the database (with the server's credentials when given) and opens it.</summary>
        public static Vault OpenVaultFromUrl(string url, string password, string keyFile, string serverUsername, string serverPassword)
        {
            var handler = new HttpClientHandler();
            if (!string.IsNullOrEmpty(serverUsername))
            {
                handler.Credentials = new NetworkCredential(serverUsername, serverPassword);
            }
            string file = Path.GetTempFileName();
            try
            {
                using (var client = new HttpClient(handler))
                {
                    File.WriteAllBytes(file, client.GetByteArrayAsync(url).GetAwaiter().GetResult());
                }
                return Vault.Open(file, password, string.IsNullOrEmpty(keyFile) ? null : keyFile);
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>The database's entries; an entry's name is its title.</summary>
        public static KeePassAccount[] GetEntriesDirect(KeePassSettings settings)
        {
            var keyFile = string.IsNullOrEmpty(settings.Keyfile) ? null : settings.Keyfile;
            var vault = settings.OpenFromUrl
                ? OpenVaultFromUrl(settings.Database, settings.Password, keyFile, settings.ServerUsername, settings.ServerPassword)
                : Vault.Open(settings.Database, settings.Password, keyFile);
            PasswordCache[settings.Database] = (settings.Password ?? string.Empty).EncryptWithKey(PasswordCacheKey);

            return vault.Accounts.Select(account => new KeePassAccount(account.Id, account.Fields.GetValueOrDefault("Title") ?? string.Empty)
            {
                Username = account.Username ?? string.Empty,
                Password = (account.Password ?? string.Empty).ToSecureString(),
            }).ToArray();
        }

        /// <summary>The entry (or custom credentials) the user picks; null when the user cancels.</summary>
        public static ISelectKeePassEntry SelectKeePassCredential(KeePassSettings settings)
        {
            var result = Kernel.UIService.ShowSelectKeePassEntry(settings);
            return result == null || result.Canceled ? null : result;
        }

        public static KeePassAccount SelectKeePassAccount(KeePassSettings settings) => SelectKeePassCredential(settings)?.KeePassAccount;
    }
}
