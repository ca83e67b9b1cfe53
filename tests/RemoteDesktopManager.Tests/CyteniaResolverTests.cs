using System.Reflection;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;

namespace RemoteDesktopManager.Tests;

[Collection("Kernel services")]
public class CyteniaResolverTests
{
    [Fact]
    public void TheAccountAndItsPasswordResolveThroughTheCyteniaTool()
    {
        var errors = new List<string>();
        foreach (var type in new[] { typeof(IUIService), typeof(IErrorService), typeof(IOptionService), typeof(IProfileService) })
        {
            var service = (SecretServerSoapTests.Recorder)typeof(DispatchProxy).GetMethod(nameof(DispatchProxy.Create), 2, Type.EmptyTypes).MakeGenericMethod(type, typeof(SecretServerSoapTests.Recorder)).Invoke(null, null);
            service.Errors = errors;
            ServiceContainer.Register(type, service);
        }
        // the tool: a session on login, the account a7 and its password for that session
        var tool = Path.Combine(Directory.CreateTempSubdirectory().FullName, "cytenia-macos");
        File.WriteAllText(tool, """
            #!/bin/sh
            case "$1 $2 $4" in
              "login --workspace "*) echo '{"session":"s1"}' ;;
              "account get a7") [ "$CYTENIA_SESSION" = s1 ] && echo '{"id":"a7","name":"db","username":"sa"}' ;;
              "account password a7") echo '{"password":"pw"}' ;;
              *) echo "no such account" >&2; exit 3 ;;
            esac
            """);
        File.SetUnixFileMode(tool, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        Kernel.OptionService.Options.CyteniaCLIPath = tool;

        var entry = new Connection();
        entry.Credentials.CyteniaWorkspace = "https://ws.test";
        entry.Credentials.CyteniaAccountID = "a7";
        var resolver = new CyteniaResolver(entry.Credentials);

        Assert.True(resolver.Execute(entry, entry, CredentialRepositoryDestination.Session, null));
        Assert.Equal(("sa", "pw", "s1"), (resolver.UserName, resolver.Password, Kernel.OptionService.OptionSensitive.CyteniaSettings["Session:https://ws.test"]));

        entry.Credentials.CyteniaAccountID = "a8";
        Assert.False(new CyteniaResolver(entry.Credentials).Execute(entry, entry, CredentialRepositoryDestination.Session, null));
    }
}
