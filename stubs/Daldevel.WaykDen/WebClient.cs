// Stand-in (stubs/Daldevel.WaykDen): the Wayk Den client library's web client and errors. It reads a signed-in
// server's machines (servers) and machine groups as JSON, with the credential's access token.
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using Daldevel.WaykDen.Credentials;
using Daldevel.WaykDen.Entities;

namespace Daldevel.WaykDen
{
    public class WebClient : IDisposable
    {
        private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web) { Converters = { new JsonStringEnumConverter() } };
        private readonly HttpClient _http;

        public WebClient(Credential credential)
        {
            _http = new HttpClient { BaseAddress = credential.Server };
            _http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", credential.AccessToken);
        }

        public Task<List<ServerEntity>> GetServers() => Get<ServerEntity>("servers");

        public Task<List<MachineGroupEntity>> GetMachineGroups() => Get<MachineGroupEntity>("machine-groups");

        private async Task<List<T>> Get<T>(string path)
        {
            var response = await _http.GetAsync(path);
            WaykDenResponseException.ThrowIfFailed(response);
            return await response.Content.ReadFromJsonAsync<List<T>>(Json);
        }

        public void Dispose() => _http.Dispose();
    }

    public class WaykDenException : Exception
    {
        public WaykDenException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The server answered a request with an error status, or could not be reached.
    /// </summary>
    public class WaykDenResponseException : WaykDenException
    {
        public WaykDenResponseException(string message) : base(message)
        {
        }

        internal static void ThrowIfFailed(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                throw new WaykDenResponseException($"{(int)response.StatusCode} {response.ReasonPhrase}: {response.RequestMessage?.RequestUri}");
            }
        }
    }
}

namespace Daldevel.WaykDen.Entities
{
    public enum ConnectionState
    {
        Disconnected,
        Connected,
    }

    /// <summary>
    /// A machine the server knows (its agent's user agent names the Wayk version and the OS).
    /// </summary>
    public class ServerEntity
    {
        public Guid Id { get; set; }
        public string MachineName { get; set; }
        public string DisplayName { get; set; }
        public string UserAgent { get; set; }
        public string DenId { get; set; }
        public Guid GroupId { get; set; }
        public ConnectionState ConnectionState { get; set; }
        public DateTime LastSeen { get; set; }
    }

    public class MachineGroupEntity
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }
}
