using System.Net;
using System.Reflection;
using System.Net.Sockets;
using System.Text;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;

namespace RemoteDesktopManager.Tests;

[Collection("Kernel services")]
public class CredentialHuduResolverTests
{
    [Fact]
    public void TheStoredHuduPasswordResolvesThroughTheApiOnThisMachine()
    {
        // the services the resolver reaches answer with their defaults
        var errors = new List<string>();
        foreach (var type in new[] { typeof(IUIService), typeof(IErrorService), typeof(IOptionService), typeof(IProfileService) })
        {
            var service = (SecretServerSoapTests.Recorder)typeof(DispatchProxy).GetMethod(nameof(DispatchProxy.Create), 2, Type.EmptyTypes).MakeGenericMethod(type, typeof(SecretServerSoapTests.Recorder)).Invoke(null, null);
            service.Errors = errors;
            ServiceContainer.Register(type, service);
        }
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        using var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        string apiKey = null, path = null;
        var served = Task.Run(() =>
        {
            var context = listener.GetContext();
            apiKey = context.Request.Headers["x-api-key"];
            path = context.Request.Url.AbsolutePath;
            var body = Encoding.UTF8.GetBytes("{\"asset_password\":{\"username\":\"admin\",\"password\":\"s3cret\"}}");
            context.Response.OutputStream.Write(body);
            context.Response.Close();
        });

        var entry = new Connection();
        entry.Credentials.HuduServer = $"http://127.0.0.1:{port}/";
        entry.Credentials.HuduApiKey = "key1";
        entry.Credentials.HuduPasswordID = "7";
        var resolver = new CredentialHuduResolver(entry.Credentials);

        Assert.True(resolver.Execute(entry, entry, CredentialRepositoryDestination.Session, null));
        served.Wait(5000);
        Assert.Equal(("key1", "/api/v1/asset_passwords/7"), (apiKey, path));
        Assert.Equal(("admin", "s3cret"), (resolver.UserName, resolver.Password));
    }
}
