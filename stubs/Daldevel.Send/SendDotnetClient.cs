// Stand-in for the maker's Send client (not to be had): the calls the application makes, over a small JSON protocol
// of its own: GET api/recipients/{email}, POST api/payloads. Contents never leave this process unencrypted.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;

namespace Daldevel.Send.Dotnet
{
    public class SendDotnetClient
    {
        private readonly HttpClient http;

        public SendDotnetClient(string serverUrl, HttpMessageHandler handler)
        {
            http = new HttpClient(handler ?? new HttpClientHandler()) { BaseAddress = new Uri(serverUrl.EndsWith('/') ? serverUrl : serverUrl + "/") };
        }

        /// <summary>
        /// A user of the service by email, with the public key payloads for them are encrypted with; an unknown
        /// user gives an ApiException with status 404.
        /// </summary>
        public Recipient GetRecipient(string email)
        {
            var response = http.GetAsync("api/recipients/" + Uri.EscapeDataString(email ?? string.Empty)).GetAwaiter().GetResult();
            return Read<Recipient>(response);
        }

        public PayloadResult SendPasswordViaEmail(string content, string passphrase, string sender, string recipient, int? duration = null, PayloadOptions additionalOptions = null)
            => Post(Encrypt(content, KeyFromPassphrase(passphrase, out var salt)), salt, sender, recipient, null, duration, null, null, additionalOptions);

        public PayloadResult SendPasswordViaEmailNoPassphrase(string content, string sender, string recipient, string recipientKey, int? duration = null, PayloadOptions additionalOptions = null)
        {
            var key = RandomNumberGenerator.GetBytes(32);
            using var rsa = RSA.Create();
            if (recipientKey.TrimStart().StartsWith("-----", StringComparison.Ordinal))
                rsa.ImportFromPem(recipientKey);
            else
                rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(recipientKey), out _);
            var wrappedKey = Convert.ToBase64String(rsa.Encrypt(key, RSAEncryptionPadding.OaepSHA256));
            return Post(Encrypt(content, key), null, sender, recipient, wrappedKey, duration, null, null, additionalOptions);
        }

        public PayloadResult SendPasswordViaLink(string content, string passphrase, string sender, int? duration = null, PayloadOptions additionalOptions = null)
            => Post(Encrypt(content, KeyFromPassphrase(passphrase, out var salt)), salt, sender, null, null, duration, null, null, additionalOptions);

        /// <summary>
        /// The key is not sent: it travels in the link's fragment, which browsers keep to themselves.
        /// </summary>
        public PayloadResult SendPasswordViaLinkNoPassphrase(string content, string sender, int? duration = null, string hCaptchaToken = null, IEnumerable<FormField> fields = null, PayloadOptions additionalOptions = null)
        {
            var key = RandomNumberGenerator.GetBytes(32);
            var result = Post(Encrypt(content, key), null, sender, null, null, duration, hCaptchaToken, fields, additionalOptions);
            result.Url += "#" + Convert.ToBase64String(key).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            return result;
        }

        private PayloadResult Post(string data, string salt, string sender, string recipient, string wrappedKey, int? duration, string captcha, IEnumerable<FormField> fields, PayloadOptions options)
        {
            var request = new
            {
                data,
                salt,
                sender,
                recipient,
                wrappedKey,
                duration,
                captcha,
                fields,
                canDeleteNow = options?.CanDeleteNow ?? false,
            };
            var response = http.PostAsJsonAsync("api/payloads", request).GetAwaiter().GetResult();
            var result = Read<PayloadResult>(response);
            result.Url ??= new Uri(http.BaseAddress, "p/" + Uri.EscapeDataString(result.Id ?? string.Empty)).ToString();
            return result;
        }

        private static T Read<T>(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
                throw new ApiException((int)response.StatusCode, response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
            return response.Content.ReadFromJsonAsync<T>().GetAwaiter().GetResult();
        }

        private static byte[] KeyFromPassphrase(string passphrase, out string salt)
        {
            var saltBytes = RandomNumberGenerator.GetBytes(16);
            salt = Convert.ToBase64String(saltBytes);
            return Rfc2898DeriveBytes.Pbkdf2(passphrase ?? string.Empty, saltBytes, 100_000, HashAlgorithmName.SHA256, 32);
        }

        /// <summary>
        /// Base64 of nonce (12 bytes), tag (16 bytes) and cipher text.
        /// </summary>
        private static string Encrypt(string content, byte[] key)
        {
            var plain = Encoding.UTF8.GetBytes(content ?? string.Empty);
            var nonce = RandomNumberGenerator.GetBytes(12);
            var tag = new byte[16];
            var cipher = new byte[plain.Length];
            using (var aes = new AesGcm(key, 16))
                aes.Encrypt(nonce, plain, cipher, tag);
            var output = new byte[nonce.Length + tag.Length + cipher.Length];
            nonce.CopyTo(output, 0);
            tag.CopyTo(output, nonce.Length);
            cipher.CopyTo(output, nonce.Length + tag.Length);
            return Convert.ToBase64String(output);
        }
    }
}
