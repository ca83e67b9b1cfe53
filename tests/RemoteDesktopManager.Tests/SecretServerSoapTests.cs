using System.Reflection;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Business.PasswordManagers.SecretServer;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using SecretServerSoap;

namespace RemoteDesktopManager.Tests;

/// <summary>
/// The vault's SOAP reader, as SecretServerReader picks it for a web service address, against the replacement web service (stubs/SecretServerSoap) on 127.0.0.1.
/// </summary>
// The classes that register Kernel's services run one after another.
[Collection("Kernel services")]
public class SecretServerSoapTests : IDisposable
{
    private readonly SecretServerSoapServer _server = new();
    private readonly List<string> _errors = [];

    public SecretServerSoapTests()
    {
        Register<IUIService>();
        Register<IErrorService>();
        Register<IOptionService>();
        Register<IFileService>();
        Register<IProfileService>();
    }

    public void Dispose() => _server.Dispose();

    private void Register<T>() where T : class
    {
        var service = DispatchProxy.Create<T, Recorder>();
        ((Recorder)(object)service).Errors = _errors;
        ServiceContainer.Register(typeof(T), service);
    }

    private CredentialsConnection Connection(string user, string password) => new()
    {
        SecretServerWebUrl = _server.Url,
        SecretServerUsername = user,
        SecretServerPassword = password,
        SecretServerDomain = "",
    };

    [Fact]
    public void TheReaderSignsInAndFetchesASecretsCredentialsAndEntries()
    {
        _server.AddUser("alice", "s3cret");
        var servers = _server.AddFolder("Servers");
        var web = _server.AddFolder("Web", servers.Id);
        var secret = _server.AddSecret("web01", web.Id, "Windows Account",
            ("Username", "admin", false), ("Password", "P@ss", true), ("Domain", "corp", false));

        using var secretServer = new SecretServerReader(Connection("alice", "s3cret"));
        var reader = secretServer.Proxy;

        Assert.True(reader.IsConnected);
        var credentials = reader.GetCredentials(secret.Id.ToString());
        Assert.Equal(("admin", "P@ss", "corp"), (credentials.Username, credentials.Password, credentials.Domain));
        Assert.Equal("web01", reader.GetName(secret.Id.ToString()));
        var entry = Assert.Single(reader.GetEntries());
        Assert.Equal("Servers" + Path.DirectorySeparatorChar + "Web", entry.FolderName);
        Assert.Empty(_errors);
    }

    [Fact]
    public void AWrongPasswordIsRefusedAndNothingIsRead()
    {
        _server.AddUser("bob", "right");
        var secret = _server.AddSecret("db01", -1, "Password", ("Password", "x", true));

        using var secretServer = new SecretServerReader(Connection("bob", "wrong"));
        var reader = secretServer.Proxy;

        Assert.False(reader.IsConnected);
        Assert.Null(reader.GetCredentials(secret.Id.ToString()));
        // three sign-in rounds, each refused and shown
        Assert.Equal(3, _errors.Count);
    }

    [Fact]
    public void AReaderForAVersionWithNoAdapterIsDisposedWithoutError()
    {
        Kernel.OptionService.Options.SecretServerVersion = SecretServerVersion.Cloud;

        var secretServer = new SecretServerReader(Connection("alice", "s3cret"));

        Assert.Null(secretServer.Proxy);
        secretServer.Dispose();
    }

    /// <summary>The services the reader reaches (user interface, errors, options, the local log's files, profiler): records the errors shown or handled and answers every prompt with its default.</summary>
    public class Recorder : DispatchProxy
    {
        // The local log goes to its file only (the file service answers no file name, so nothing is written).
        private readonly Option _options = new() { LocalLogRecord = LocalLogRecordType.File };
        private readonly OptionSensitive _sensitive = new();

        public List<string> Errors { get; set; }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            if (targetMethod.Name == nameof(IUIService.ShowErrorMessage) || targetMethod.Name == nameof(IErrorService.HandleError))
            {
                Errors.Add(args[0].ToString());
                if (targetMethod.Name == nameof(IErrorService.HandleError))
                {
                    return true;
                }
            }
            if (targetMethod.Name == "get_" + nameof(IOptionService.Options))
            {
                return _options;
            }
            if (targetMethod.Name == "get_" + nameof(IOptionService.OptionSensitive))
            {
                return _sensitive;
            }
            return targetMethod.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void) ? Activator.CreateInstance(targetMethod.ReturnType) : null;
        }
    }
}
