using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;

namespace RemoteDesktopManager.Tests;

[Collection("Kernel services")]
public class CentrifyResolverTests
{
    /// <summary>Answers the multi-factor prompt as passed, the rest as the recorder does.</summary>
    public class Approver : SecretServerSoapTests.Recorder
    {
        protected override object Invoke(MethodInfo targetMethod, object[] args) =>
            targetMethod.Name == nameof(IUIService.ShowCentrifyMultiFactorAuthentication) ? true : base.Invoke(targetMethod, args);
    }

    [Fact]
    public void TheAccountsUserDomainAndCheckedOutPasswordResolveFromTheTenant()
    {
        var errors = new List<string>();
        foreach (var type in new[] { typeof(IUIService), typeof(IErrorService), typeof(IOptionService), typeof(IProfileService) })
        {
            var service = (SecretServerSoapTests.Recorder)typeof(DispatchProxy).GetMethod(nameof(DispatchProxy.Create), 2, Type.EmptyTypes).MakeGenericMethod(type, typeof(Approver)).Invoke(null, null);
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
        // the tenant: a session cookie at sign-in, the account acc1 (admin of the domain LAB), its password for that session
        _ = Task.Run(() =>
        {
            while (listener.IsListening)
            {
                var context = listener.GetContext();
                var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                var signedIn = context.Request.Cookies[".ASPXAUTH"]?.Value == "x";
                var reply = context.Request.Url.AbsolutePath switch
                {
                    "/security/startauthentication" => "{\"success\":true,\"Result\":{\"SessionId\":\"S\",\"TenantId\":\"T\",\"ClientHints\":{},\"Challenges\":[]}}",
                    "/RedRock/query" when signedIn && body.Contains("\"acc1\"") && body.Contains("VaultDomain") => "{\"success\":true,\"Result\":{\"Count\":1,\"Results\":[{\"Row\":{\"Name\":\"LAB\"}}]}}",
                    "/RedRock/query" when signedIn && body.Contains("\"acc1\"") => "{\"success\":true,\"Result\":{\"Count\":1,\"Results\":[{\"Row\":{\"User\":\"admin\",\"DomainID\":\"d1\"}}]}}",
                    "/ServerManage/CheckoutPassword" when signedIn && body.Contains("\"acc1\"") => "{\"success\":true,\"Result\":{\"Password\":\"s3cret\"}}",
                    _ => "{\"success\":false,\"Message\":\"refused\"}",
                };
                if (context.Request.Url.AbsolutePath == "/security/startauthentication")
                {
                    context.Response.AppendCookie(new Cookie(".ASPXAUTH", "x", "/"));
                }
                context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(reply));
                context.Response.Close();
            }
        });

        var entry = new Connection();
        entry.Credentials.CentrifyTenantURL = $"http://127.0.0.1:{port}";
        entry.Credentials.CentrifyUsername = "me";
        entry.Credentials.CentrifyAccountID = "acc1";
        var resolver = new CredentialCentrifyResolver(entry.Credentials);

        Assert.True(resolver.Execute(entry, entry, CredentialRepositoryDestination.Session, null));
        Assert.Equal(("admin", "LAB", "s3cret"), (resolver.UserName, resolver.Domain, resolver.Password));
    }
}
