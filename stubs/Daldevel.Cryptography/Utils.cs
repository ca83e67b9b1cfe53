// Stand-in for the maker's cryptography library: its encoding helpers.
using System;
using System.Text;

namespace Daldevel.Cryptography
{
    public static class Utils
    {
        public static byte[] StringToUtf8ByteArray(this string value) => value == null ? null : Encoding.UTF8.GetBytes(value);

        public static string ByteArrayToUtf8String(this byte[] value) => value == null ? null : Encoding.UTF8.GetString(value);

        public static string EncodeToBase64String(this byte[] value) => value == null ? null : Convert.ToBase64String(value);

        public static byte[] DecodeFromBase64(this string value) => value == null ? null : Convert.FromBase64String(value);

        public static byte[] Base64StringToByteArray(this string value) => DecodeFromBase64(value);

        /// <summary>
        /// Base64 with the URL-safe alphabet and no padding.
        /// </summary>
        public static string EncodeToBase64UrlString(this byte[] value) =>
            value == null ? null : Convert.ToBase64String(value).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        public static byte[] DecodeFromBase64Url(this string value)
        {
            if (value == null)
            {
                return null;
            }

            var base64 = value.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '='));
        }
    }
}
