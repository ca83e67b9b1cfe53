using System;
using System.IO;
using System.Net;
using System.Net.Http;
using Daldevel.Hub.Interoperability.Common;

namespace Daldevel.Hub.Interoperability.Api
{
    /// <summary>
    /// The requests of the REST client: each verb sends its body and reads the result entity. A request
    /// refused with 401 refreshes the access token and is sent once more.
    /// </summary>
    public partial class RestClient
    {
        #region Methods (Public)

            /// <summary>
            /// Deletes the resource at the API URL.
            /// </summary>
            /// <param name="apiUrl">The API URL.</param>
            /// <returns></returns>
            public DeleteInfoEntity DeleteRequest(string apiUrl)
            {
                return SendRequest<DeleteInfoEntity>(apiUrl, DeleteVerb, null);
            }

            /// <summary>
            /// Gets one object.
            /// </summary>
            /// <typeparam name="T"></typeparam>
            /// <param name="apiUrl">The API URL.</param>
            /// <returns></returns>
            public InfoDataEntity<T> GetInfoDataRequest<T>(string apiUrl)
            {
                return SendRequest<InfoDataEntity<T>>(apiUrl, GetVerb, null);
            }

            /// <summary>
            /// Gets a list of objects.
            /// </summary>
            /// <typeparam name="T"></typeparam>
            /// <param name="apiUrl">The API URL.</param>
            /// <returns></returns>
            public InfoMultipleDataEntity<T> GetInfoMultipleDataRequest<T>(string apiUrl)
            {
                return SendRequest<InfoMultipleDataEntity<T>>(apiUrl, GetVerb, null);
            }

            /// <summary>
            /// Posts the object as JSON and reads the result as TR.
            /// </summary>
            /// <typeparam name="T"></typeparam>
            /// <typeparam name="TR"></typeparam>
            /// <param name="apiUrl">The API URL.</param>
            /// <param name="postObject">The post object.</param>
            /// <returns></returns>
            public TR PostRequest<T, TR>(string apiUrl, T postObject) where T : class where TR : BaseResultEntity, new()
            {
                return SendRequest<TR>(apiUrl, PostVerb, request => PrepareBodyObject(postObject, new StreamWriter(request.GetRequestStream())));
            }

            /// <summary>
            /// Posts the content (a multipart form, for instance) as it is and reads the result as TR.
            /// </summary>
            /// <typeparam name="TR"></typeparam>
            /// <param name="apiUrl">The API URL.</param>
            /// <param name="content">The content.</param>
            /// <returns></returns>
            public TR PostRequest<TR>(string apiUrl, HttpContent content) where TR : BaseResultEntity, new()
            {
                return SendRequest<TR>(apiUrl, PostVerb, request =>
                {
                    request.ContentType = content.Headers.ContentType.ToString();
                    using (var stream = request.GetRequestStream())
                        content.CopyTo(stream, null, default);
                });
            }

            /// <summary>
            /// Puts the object as JSON and reads the result as TR.
            /// </summary>
            /// <typeparam name="T"></typeparam>
            /// <typeparam name="TR"></typeparam>
            /// <param name="apiUrl">The API URL.</param>
            /// <param name="putObject">The put object.</param>
            /// <returns></returns>
            public TR PutRequest<T, TR>(string apiUrl, T putObject) where T : class where TR : BaseResultEntity, new()
            {
                return SendRequest<TR>(apiUrl, PutVerb, request => PrepareBodyObject(putObject, new StreamWriter(request.GetRequestStream())));
            }

        #endregion

        #region Methods (private)

            /// <summary>
            /// Sends the request; on 401 the access token is refreshed and the request sent again. A refresh
            /// that fails throws LucidTokensIsInvalidHubException, one that can't be tried rethrows the 401.
            /// </summary>
            private TR SendRequest<TR>(string apiUrl, string verb, Action<HttpWebRequest> writeBody) where TR : BaseResultEntity, new()
            {
                try
                {
                    return GetResponse<TR>(PrepareRequest(apiUrl, verb, writeBody));
                }
                catch (WebException e) when ((e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.Unauthorized)
                {
                    if (!RefreshAccessToken())
                        throw;

                    return GetResponse<TR>(PrepareRequest(apiUrl, verb, writeBody));
                }
            }

            private HttpWebRequest PrepareRequest(string apiUrl, string verb, Action<HttpWebRequest> writeBody)
            {
                var request = CreateRequest(apiUrl, verb);
                writeBody?.Invoke(request);
                return request;
            }

        #endregion
    }
}
