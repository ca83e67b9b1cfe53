// Stand-in for the Keeper Security SDK's older configuration interfaces and its encoding helpers
// (package Keeper.Sdk, not served by NuGet): the core's own configuration classes implement the
// interfaces; the helpers do the real base64url encoding.
using System;

namespace KeeperSecurity.Sdk
{
    public interface IConfiguration
    {
    }

    public interface IUserConfiguration
    {
    }

    public interface IUserCredentials
    {
    }

    public interface IServerConfiguration
    {
    }

    /// <summary>The older name of KeeperSecurity.Utils.CryptoUtils' encoding helpers.</summary>
    public static class CryptoUtils
    {
        public static string Base64UrlEncode(byte[] data) => Utils.CryptoUtils.Base64UrlEncode(data);

        public static byte[] Base64UrlDecode(string text) => Utils.CryptoUtils.Base64UrlDecode(text);
    }
}

namespace KeeperSecurity.Utils
{
    public static class CryptoUtils
    {
        /// <summary>Base64 with '-' and '_' for '+' and '/', and no padding.</summary>
        public static string Base64UrlEncode(byte[] data)
        {
            return data == null ? null : Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        public static byte[] Base64UrlDecode(string text)
        {
            if (text == null)
                return null;
            var base64 = text.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '='));
        }
    }
}
