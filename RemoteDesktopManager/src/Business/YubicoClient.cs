using System;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Checks a YubiKey OTP with the YubiCloud validation service (protocol 2.0): a signed request with a fresh
    /// nonce; the answer counts only when its nonce and OTP are ours and, with an API key, its signature matches.
    /// </summary>
    public class YubicoClient
    {
        private const string ValidationUrl = "https://api.yubico.com/wsapi/2.0/verify";
        private static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        private readonly string clientId;
        private string apiKey;

        public YubicoClient(string clientId)
        {
            this.clientId = clientId;
        }

        public void SetApiKey(string apiKey) => this.apiKey = apiKey;

        public IYubicoResponse Verify(string otp)
        {
            byte[] key = null;
            try
            {
                if (!string.IsNullOrEmpty(apiKey))
                    key = Convert.FromBase64String(apiKey);
            }
            catch (FormatException ex)
            {
                throw new YubicoValidationFailure("The API key is not Base64.", ex);
            }

            var nonce = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            var query = $"id={Uri.EscapeDataString(clientId ?? string.Empty)}&nonce={nonce}&otp={Uri.EscapeDataString(otp ?? string.Empty)}";
            if (key != null)
                query += "&h=" + Uri.EscapeDataString(Sign(query, key));

            var url = ValidationUrl + "?" + query;
            string body;
            try
            {
                body = http.GetStringAsync(url).GetAwaiter().GetResult();
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                throw new YubicoValidationFailure(ex.Message, ex);
            }

            var response = new YubicoResponse(body, url);
            if (key != null && response.H != null)
            {
                var signed = string.Join("&", response.ResponseMap.Where(p => p.Key != "h").Select(p => p.Key + "=" + p.Value));
                if (Sign(signed, key) != response.H)
                    response.Status = YubicoResponseStatus.YubikeyServerSignatureDidNotMatchOurKey;
            }

            if (response.Status == YubicoResponseStatus.Ok && response.Nonce != nonce)
                response.Status = YubicoResponseStatus.YubikeyNonceInREquestAndResponseDoesNotMatchManInTheMiddle;
            else if (response.Status == YubicoResponseStatus.Ok && response.Otp != otp)
                response.Status = YubicoResponseStatus.YubikeyOtpInRequestAndResponseDoesNotMatchManInTheMiddle;

            return response;
        }

        private static string Sign(string text, byte[] key) => Convert.ToBase64String(HMACSHA1.HashData(key, Encoding.UTF8.GetBytes(text)));
    }
}
