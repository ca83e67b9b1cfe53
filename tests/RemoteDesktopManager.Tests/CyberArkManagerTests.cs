using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

namespace RemoteDesktopManager.Tests;

/// <summary>
/// CyberArkManager against a small vault on 127.0.0.1: it signs in with the current password only, deletes
/// accounts with 204 and lists one account without an id and one with the id a1.
/// </summary>
[Collection("Kernel services")]
public class CyberArkManagerTests : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly string _url;
    private string _password = "old";

    public CyberArkManagerTests()
    {
        foreach (var type in new[] { typeof(IUIService), typeof(IErrorService), typeof(IOptionService), typeof(IProfileService) })
        {
            var service = (SecretServerSoapTests.Recorder)typeof(DispatchProxy).GetMethod(nameof(DispatchProxy.Create), 2, Type.EmptyTypes).MakeGenericMethod(type, typeof(SecretServerSoapTests.Recorder)).Invoke(null, null);
            service.Errors = [];
            ServiceContainer.Register(type, service);
        }
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        _url = $"http://127.0.0.1:{port}";
        _listener.Prefixes.Add(_url + "/");
        _listener.Start();
        _ = Task.Run(() =>
        {
            while (_listener.IsListening)
            {
                var context = _listener.GetContext();
                var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                var (status, reply) = (context.Request.HttpMethod, context.Request.Url.AbsolutePath) switch
                {
                    ("POST", "/PasswordVault/api/auth/cyberark/logon") when body.Contains($"\"{_password}\"") => (200, "\"tok\""),
                    ("POST", "/PasswordVault/api/Auth/Logoff") => (200, "{}"),
                    ("DELETE", "/PasswordVault/api/Accounts/a1") => (204, ""),
                    ("GET", "/PasswordVault/api/Accounts") when context.Request.Url.Query.Contains("offset=0&") => (200, "{\"value\":[{\"name\":\"x\"},{\"id\":\"a1\",\"name\":\"db\"}],\"count\":2}"),
                    ("GET", "/PasswordVault/api/Accounts") => (200, "{\"value\":[],\"count\":2}"),
                    _ => (401, "{}"),
                };
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(reply));
                context.Response.Close();
            }
        });
    }

    public void Dispose() => _listener.Close();

    private CyberArkContext Login(string password) =>
        CyberArkManager.Login(_url, "PasswordVault", CyberArkApiVersion.CyberArkPrivileged, CyberArkAuthenticationMode.CyberArk, "me", password);

    [Fact]
    public void AnAccountDeletedWithNoContentCountsAsDeleted()
    {
        Assert.True(CyberArkManager.DeleteAccount(Login("old"), "a1"));
    }

    [Fact]
    public void SigningInAgainAfterLogoffTakesTheChangedPassword()
    {
        CyberArkManager.Logoff(Login("old"));
        _password = "new";
        Assert.Equal("tok", Login("new")?.Token);
    }

    [Fact]
    public void ListingAllAccountsEndsWhenOneHasNoId()
    {
        var listing = Task.Run(() => CyberArkManager.GetAllAccounts(Login("old"), null));
        Assert.True(listing.Wait(TimeSpan.FromSeconds(10)));
        Assert.Equal(new[] { "a1" }, listing.Result.Item1.Select(a => a.ID));
    }
}
