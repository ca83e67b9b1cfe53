/*
 * Fetches a hub server's information with one GET that carries no Authorization header, and
 * returns the JSON reply as an InfoDataEntity. GetServerInformation adds the fixed route to the
 * base address, then GetInfoDataRequest builds the request with CreateRequest and parses it with
 * GetResponse, which reads the body through ReadResponse. All members are static, and the only
 * shared state is the read-only serializer settings. Failures come back either as a result code in
 * the returned entity or as a thrown WebException.
 */
using System;
using System.IO;
using System.Net;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Daldevel.Hub.Interoperability.Api
{
    internal class ServerInformationApi
    {
        #region Constants

        private const string RoutePrefix = "/api/hub/v1/server-information";
        /// <summary>
        /// Shared by every call; Formatting and the null and default handling only affect
        /// serialization, so reading a reply depends on the contract resolver.
        /// </summary>
        private static readonly JsonSerializerSettings serializerSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            ContractResolver = new DefaultContractResolver(),
            DefaultValueHandling = DefaultValueHandling.Ignore,
            Formatting = Formatting.Indented
        };

        #endregion

        #region Methods (Public)

            /// <summary>
            /// Gets the server information.
            /// </summary>
            /// <returns></returns>
            public static InfoDataEntity<AssetServerInformation> GetServerInformation(string baseAddress)
            {
                return GetInfoDataRequest<AssetServerInformation>(baseAddress + RoutePrefix);
            }

        #endregion

        #region Methods (Private)

            /// <summary>
            /// Gets the information data request.
            /// </summary>
            /// <typeparam name="T"></typeparam>
            /// <param name="apiUrl">The API URL.</param>
            /// <returns></returns>
            private static InfoDataEntity<T> GetInfoDataRequest<T>(string apiUrl)
            {
                var request = CreateRequest(apiUrl, "GET");
                return GetResponse<InfoDataEntity<T>>(request);
            }

            /// <summary>
            /// Creates the request.
            /// </summary>
            /// <param name="apiUrl">The API URL.</param>
            /// <param name="verb">The verb.</param>
            /// <returns></returns>
            private static HttpWebRequest CreateRequest(string apiUrl, string verb)
            {
                // set up our request and response objects
                var request = (HttpWebRequest)WebRequest.Create(apiUrl);
                request.ContentType = "text/json";
                request.Accept = "application/json";
                request.Method = verb;
                // In milliseconds: if no response arrives within five seconds, GetResponse throws
                // a WebException instead of returning a result.
                request.Timeout = 5000;
                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                request.Credentials = CredentialCache.DefaultCredentials;

                return request;
            }

            /// <summary>
            /// Gets the response.
            /// </summary>
            /// <typeparam name="T"></typeparam>
            /// <param name="request">The request.</param>
            /// <returns></returns>
            private static T GetResponse<T>(HttpWebRequest request) where T : BaseResultEntity, new()
            {
                // HttpWebRequest throws WebException for error HTTP statuses, so only successful
                // replies reach the parsing below. Disposing the response also closes its stream.
                using (var response = (HttpWebResponse) request.GetResponse())
                {
                    var stream = response.GetResponseStream();
                    if (stream == null)
                        return new T {Result = SaveResult.TechnicalError, ErrorMessage = response.StatusDescription};

                    var json = ReadResponse(stream);

                    // Matches the text anywhere in the body, and the thrown message is always this
                    // fixed text with no detail.
                    if (json != null && json.Contains("Unexpected exception"))
                    {
                        throw new WebException("Unexpected exception");
                    }

                    try
                    {
                        // Only JsonReaderException is turned into a result; other Json.NET errors,
                        // such as JsonSerializationException, reach the caller.
                        return JsonConvert.DeserializeObject<T>(json, serializerSettings);
                    }
                    catch(JsonReaderException)
                    {
                        // The returned entity holds only the result code, with no data and no
                        // error message.
                        return new T { Result = SaveResult.UnknownError };
                    }
                }
            }

            /// <summary>
            /// Reads the response.
            /// </summary>
            /// <param name="stream">The stream.</param>
            /// <returns></returns>
            private static string ReadResponse(Stream stream)
            {
                string content;
                // Disposing the reader also closes the underlying response stream.
                using (var reader = new StreamReader(stream))
                {
                    content = reader.ReadToEnd();
                }
                return content;
            }

        #endregion
    }
}
