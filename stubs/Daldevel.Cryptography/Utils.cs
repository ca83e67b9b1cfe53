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

        /// <summary>Base64 text's bytes; null when the text is empty or not Base64 (a password rather than a key).</summary>
        public static byte[] Decode(string value)
        {
            if (string.IsNullOrEmpty(value))
                return null;

            var bytes = new byte[value.Length];
            return Convert.TryFromBase64String(value, bytes, out var length) ? bytes[..length] : null;
        }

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
    
        /// <summary>True when the data starts with the cipher-text signature, whatever it holds.</summary>
        public static bool ValidateSignature(byte[] data, DataType type) =>
            data != null && data.Length >= Managed.HeaderSize && data[0] == Managed.Signature1 && data[1] == Managed.Signature2;

        /// <summary>True when the data is cipher text of this kind.</summary>
        public static bool ValidateHeader(byte[] data, DataType type) => ValidateSignature(data, type) && data[2] == (byte)type;

        /// <summary>The same for Base64 text; text that isn't Base64 gives false.</summary>
        public static bool ValidateHeaderFromBase64(this string data, DataType type)
        {
            if (string.IsNullOrEmpty(data))
                return false;

            var bytes = new byte[data.Length];
            return Convert.TryFromBase64String(data, bytes, out var length) && ValidateHeader(bytes[..length], type);
        }
}
}
