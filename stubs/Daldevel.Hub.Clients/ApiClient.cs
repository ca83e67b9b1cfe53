// Stand-in for the maker's Hub client SDK: the HTTP plumbing its generated clients share.
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;

namespace Daldevel.Hub.Clients
{
    /// <summary>A request the server refused: its status code, response body and headers.</summary>
    public class ApiException : Exception
    {
        public ApiException(string message, int statusCode, string response, IReadOnlyDictionary<string, IEnumerable<string>> headers = null, Exception innerException = null)
            : base(message, innerException)
        {
            StatusCode = statusCode;
            Response = response;
            Headers = headers ?? new Dictionary<string, IEnumerable<string>>();
        }

        public int StatusCode { get; }

        public string Response { get; }

        public IReadOnlyDictionary<string, IEnumerable<string>> Headers { get; }

        public override string ToString() => $"HTTP Response: \n\n{Response}\n\n{base.ToString()}";
    }

    /// <summary>A response whose body is not read: its status code and headers.</summary>
    public class ApiResponse
    {
        public ApiResponse(int statusCode, IReadOnlyDictionary<string, IEnumerable<string>> headers)
        {
            StatusCode = statusCode;
            Headers = headers;
        }

        public int StatusCode { get; }

        public IReadOnlyDictionary<string, IEnumerable<string>> Headers { get; }
    }

    /// <summary>A response whose body is kept as a stream.</summary>
    public class FileResponse : IDisposable
    {
        public FileResponse(int statusCode, IReadOnlyDictionary<string, IEnumerable<string>> headers, Stream stream)
        {
            StatusCode = statusCode;
            Headers = headers;
            Stream = stream;
        }

        public int StatusCode { get; }

        public IReadOnlyDictionary<string, IEnumerable<string>> Headers { get; }

        public Stream Stream { get; }

        public bool IsPartial => StatusCode == 206;

        public void Dispose() => Stream?.Dispose();
    }

    /// <summary>
    /// Sends JSON requests to a base address with one HttpClient and turns every status other than 2xx into an
    /// ApiException. Paths are relative to the base address.
    /// </summary>
    public abstract class ApiClientBase
    {
        protected ApiClientBase(string baseUrl, HttpClient httpClient)
        {
            BaseUrl = baseUrl;
            HttpClient = httpClient ?? new HttpClient();
        }

        public string BaseUrl { get; set; }

        protected HttpClient HttpClient { get; }

        public static JsonSerializerSettings JsonSerializerSettings { get; } = new() { NullValueHandling = NullValueHandling.Ignore };

        protected static string Q(string name, object value) => value == null ? "" : $"{name}={Uri.EscapeDataString(value is DateTime d ? d.ToString("o") : value.ToString())}";

        protected static string Query(params string[] parts)
        {
            var q = string.Join("&", parts.Where(p => p.Length > 0));
            return q.Length == 0 ? "" : "?" + q;
        }

        private HttpResponseMessage SendRaw(HttpMethod method, string path, object body, byte[] content = null)
        {
            var request = new HttpRequestMessage(method, BaseUrl.TrimEnd('/') + "/" + path.TrimStart('/'));
            if (content != null)
            {
                var multipart = new MultipartFormDataContent
                {
                    { new StringContent(JsonConvert.SerializeObject(body, JsonSerializerSettings), Encoding.UTF8, "application/json"), "body" },
                    { new ByteArrayContent(content), "file", "file" },
                };
                request.Content = multipart;
            }
            else if (body != null)
            {
                request.Content = new StringContent(body as string ?? JsonConvert.SerializeObject(body, JsonSerializerSettings), Encoding.UTF8, body is string ? "text/plain" : "application/json");
            }

            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // Through SendAsync, which the callers' delegating handlers (the bearer token) override; off the caller's context.
            var response = Task.Run(() => HttpClient.SendAsync(request)).GetAwaiter().GetResult();
            var status = (int)response.StatusCode;
            if (status < 200 || status >= 300)
            {
                var text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                throw new ApiException($"The HTTP status code of the response was not expected ({status}).", status, text, Headers(response));
            }

            return response;
        }

        private static Dictionary<string, IEnumerable<string>> Headers(HttpResponseMessage response) =>
            response.Headers.Concat(response.Content.Headers).ToDictionary(h => h.Key, h => h.Value);

        protected T Send<T>(HttpMethod method, string path, object body = null, byte[] content = null)
        {
            using var response = SendRaw(method, path, body, content);
            var text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            if (typeof(T) == typeof(string) && !text.StartsWith('"'))
                return (T)(object)text;
            try
            {
                return string.IsNullOrEmpty(text) ? default : JsonConvert.DeserializeObject<T>(text, JsonSerializerSettings);
            }
            catch (JsonException e)
            {
                throw new ApiException("Could not deserialize the response body.", (int)response.StatusCode, text, Headers(response), e);
            }
        }

        protected void Send(HttpMethod method, string path, object body = null, byte[] content = null) => SendRaw(method, path, body, content).Dispose();

        protected ApiResponse SendForStatus(HttpMethod method, string path, object body = null)
        {
            using var response = SendRaw(method, path, body);
            return new ApiResponse((int)response.StatusCode, Headers(response));
        }

        protected FileResponse SendFile(HttpMethod method, string path, object body = null)
        {
            var response = SendRaw(method, path, body);
            return new FileResponse((int)response.StatusCode, Headers(response), response.Content.ReadAsStream());
        }

        protected Task<T> SendAsync<T>(HttpMethod method, string path, object body, CancellationToken token) =>
            Task.Run(() => Send<T>(method, path, body), token);
    }
}
