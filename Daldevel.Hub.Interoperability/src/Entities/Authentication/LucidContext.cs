/*
 * Holds the client ID, tokens and token authorization URI for an OpenID Connect client, and finds
 * the token endpoint on demand. LucidTokenEndPoint fetches the discovery document at the
 * authorization URI on first read and caches the result. Assigning Tokens raises
 * OnUpdateLucidTokens to notify subscribers.
 */
using System;
using System.IO;
using System.Net;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Daldevel.Hub.Interoperability.Entities.Authentication
{
    public class LucidContext
    {
        private LucidTokens tokens;
        private string lucidTokenEndPoint;
        public event EventHandler<LucidTokens> OnUpdateLucidTokens;

        public LucidContext(string tokenAuthorizationUri)
        {
            TokenAuthorizationURI = tokenAuthorizationUri;
        }

        public LucidContext(string clientId, LucidTokens tokens, string tokenAuthorizationUrI)
        {
            ClientID = clientId;
            this.tokens = tokens;
            TokenAuthorizationURI = tokenAuthorizationUrI;
        }

        public string ClientID { get; set; }
        public string TokenAuthorizationURI { get; set; }

        public string LucidTokenEndPoint
        {
            // A null or empty cached value triggers a new discovery request, so while discovery
            // returns null every read goes to the network again. Setting a value skips discovery
            // entirely.
            get => !string.IsNullOrEmpty(lucidTokenEndPoint) ? lucidTokenEndPoint : (lucidTokenEndPoint = GetLucidTokenEndPoint(TokenAuthorizationURI));
            set => lucidTokenEndPoint = value;
        }

        public LucidTokens Tokens
        {
            get => tokens;
            set
            {
                // The event fires on every assignment, including null or an unchanged value. The
                // constructor sets the field directly and raises nothing.
                tokens = value;
                OnUpdateLucidTokens?.Invoke(this, tokens);
            }
        }

        public static string GetLucidTokenEndPoint(string tokenAuthorizationUri)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(tokenAuthorizationUri + "/.well-known/openid-configuration");
            request.Method = "GET";
            request.ContentType = "application/json";

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            Stream receiveStream = response.GetResponseStream();
            string result;
            using (StreamReader readStream = new StreamReader(receiveStream))
            {
                result = readStream.ReadToEnd();
            }

            JObject parsed;
            try
            {
                parsed = JsonConvert.DeserializeObject<JObject>(result);
            }

            catch (JsonReaderException)
            {
                return null;
            }

            // Returns null when the body is not valid JSON, deserializes to null, or lacks
            // token_endpoint. Network and HTTP errors from GetResponse are not caught and reach
            // the caller.
            return parsed == null || !parsed.TryGetValue("token_endpoint", out JToken token) ? null : token.Value<string>();
        }
    }
}
