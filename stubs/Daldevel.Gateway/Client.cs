// Stand-in for the maker's gateway client: its health endpoint.
using Newtonsoft.Json;

namespace Daldevel.Gateway.Client.Client
{
    /// <summary>A gateway call that failed: its status code (0 when the gateway could not be reached).</summary>
    public class ApiException : Exception
    {
        public ApiException(int errorCode, string message, Exception innerException = null) : base(message, innerException) => ErrorCode = errorCode;

        public int ErrorCode { get; }
    }
}

namespace Daldevel.Gateway.Client.Model
{
    /// <summary>What a gateway says it is.</summary>
    public class Identity
    {
        public Guid Id { get; set; }

        public string Hostname { get; set; }

        public string Version { get; set; }
    }

    public enum ApplicationProtocol
    {
        Rdp, Ard, Vnc, Ssh, SshPwsh, Sftp, Scp, Telnet, Ldap, Ldaps, Http, Https, WinrmHttpPwsh, WinrmHttpsPwsh, Tunnel, Unknown,
    }
}

namespace Daldevel.Gateway.Client.Api
{
    using Daldevel.Gateway.Client.Client;
    using Daldevel.Gateway.Client.Model;

    /// <summary>The gateway's health endpoint, at the gateway's base address.</summary>
    public class HealthApi
    {
        private readonly string basePath;

        public HealthApi(string basePath) => this.basePath = basePath;

        /// <summary>The gateway's identity; operationIndex is ignored.</summary>
        public Identity GetHealth(int operationIndex = 0)
        {
            using var client = new HttpClient();
            var request = new HttpRequestMessage(HttpMethod.Get, basePath.TrimEnd('/') + "/jet/health");
            request.Headers.Accept.ParseAdd("application/json");
            HttpResponseMessage response;
            try
            {
                response = client.Send(request);
            }
            catch (HttpRequestException e)
            {
                throw new ApiException(0, e.Message, e);
            }

            var text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            if (!response.IsSuccessStatusCode)
                throw new ApiException((int)response.StatusCode, $"Error calling GetHealth: {text}");

            return JsonConvert.DeserializeObject<Identity>(text);
        }
    }
}
