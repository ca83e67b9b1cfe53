// Stand-in for the maker's VMware client library (Daldevel.VMware), which is not to be had: the members the VMRC
// connector calls. It finds a virtual machine through the vSphere REST API (a session from the user name and password,
// then the VM by id or by name) and starts VMware Remote Console, the vmrc program, on it (vmrc://user@host/?moid=id).
// The host is a name (https is used) or an address with its scheme.
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;

namespace Daldevel.VMware
{
    /// <summary>A virtual machine found on the server.</summary>
    public class VMwareResult
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }

    /// <summary>The outcome of a call: Success, or the Error that stopped it.</summary>
    public class VMwareCallResult
    {
        public bool Success { get; set; }

        public Exception Error { get; set; }
    }

    /// <summary>A vSphere server reached with a user name and password.</summary>
    public class VMwareClient
    {
        private readonly string userName;
        private readonly string password;
        private readonly Uri baseAddress;

        public VMwareClient(string host, string userName, string password)
        {
            this.userName = userName;
            this.password = password;
            baseAddress = new Uri(host.Contains("://", StringComparison.Ordinal) ? host : "https://" + host);
        }

        /// <summary>The virtual machine of this id; null when the server has none (or can't be reached).</summary>
        public VMwareResult GetVM(string id)
        {
            using var document = Get("api/vcenter/vm/" + Uri.EscapeDataString(id));
            return document == null ? null : new VMwareResult { Id = id, Name = document.RootElement.GetProperty("name").GetString() };
        }

        /// <summary>The first virtual machine of this name; null when the server has none (or can't be reached).</summary>
        public VMwareResult GetVMFromName(string name)
        {
            using var document = Get("api/vcenter/vm?names=" + Uri.EscapeDataString(name ?? string.Empty));
            if (document == null || document.RootElement.GetArrayLength() == 0)
            {
                return null;
            }

            var vm = document.RootElement[0];
            return new VMwareResult { Id = vm.GetProperty("vm").GetString(), Name = vm.GetProperty("name").GetString() };
        }

        /// <summary>Starts VMware Remote Console on the virtual machine.</summary>
        public VMwareCallResult StartVMRC(VMwareResult vm)
        {
            var authority = baseAddress.IsDefaultPort ? baseAddress.Host : baseAddress.Host + ":" + baseAddress.Port;
            var url = $"vmrc://{Uri.EscapeDataString(userName ?? string.Empty)}@{authority}/?moid={Uri.EscapeDataString(vm.Id)}";
            try
            {
                Process.Start(new ProcessStartInfo("vmrc", url) { UseShellExecute = false })?.Dispose();
                return new VMwareCallResult { Success = true };
            }
            catch (Exception e)
            {
                return new VMwareCallResult { Success = false, Error = e };
            }
        }

        private JsonDocument Get(string path)
        {
            try
            {
                using var client = new HttpClient { BaseAddress = baseAddress, Timeout = TimeSpan.FromSeconds(30) };
                using var login = new HttpRequestMessage(HttpMethod.Post, "api/session");
                login.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password)));
                using var session = client.Send(login);
                session.EnsureSuccessStatusCode();
                client.DefaultRequestHeaders.Add("vmware-api-session-id", JsonSerializer.Deserialize<string>(session.Content.ReadAsStream()));

                using var response = client.Send(new HttpRequestMessage(HttpMethod.Get, path));
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    return null;
                }

                response.EnsureSuccessStatusCode();
                return JsonDocument.Parse(response.Content.ReadAsStream());
            }
            catch (HttpRequestException)
            {
                return null;
            }
        }
    }
}
