using System.Net;
using System.Security;
using PassMan.Client;
using PassMan.Client.ServiceModels;
using PasswordServers;

namespace PassMan.Client.Tests;

/// <summary>
/// The client caches its token for the whole process, so each test clears it first.
/// </summary>
public class PassManClientTests : IDisposable
{
  private readonly PassManServer _server = new("alice", "s3cret");

  public PassManClientTests() => PassManClient.ClearToken();

  public void Dispose() => _server.Dispose();

  private static SecureString Secure(string text)
  {
    var secure = new SecureString();
    foreach (var c in text) secure.AppendChar(c);
    return secure;
  }

  private PassManClient Client(string password = "s3cret") => new(_server.TokenUrl, _server.ServiceUrl, "alice", Secure(password));

  [Fact]
  public void LogsInAndWritesAndReadsCredentials()
  {
    using var client = Client();
    var root = client.GetRootCredentialGroupId();
    var id = client.AddCredential(new SCredential { Name = "db", Username = "sa", Password = "p@ss;word", GroupId = root });

    var credential = client.GetCredential(id);
    Assert.Equal(("db", "sa", root), (credential.Name, credential.Username, credential.GroupId));
    Assert.Equal("p@ss;word", client.GetCredentialPassword(id, "checking"));

    credential.Name = "database";
    client.UpdateCredential(credential);
    Assert.Equal("database", client.GetCredential(id).Name);

    client.DeleteCredential(id, "gone");
    var ex = Assert.Throws<WebException>(() => client.GetCredential(id));
    Assert.Equal("The credential does not exist.", ex.Message);
  }

  [Fact]
  public void WritesGroupsAndReadsTheHierarchy()
  {
    using var client = Client();
    var root = client.GetRootCredentialGroupId();
    var servers = client.AddCredentialGroup(new SCredentialGroup { Name = "Servers", ParentId = root });
    var linux = client.AddCredentialGroup(new SCredentialGroup { Name = "Linux", ParentId = servers });
    client.AddCredential(new SCredential { Name = "web01", Username = "root", Password = "x", GroupId = linux });

    var group = client.GetCredentialGroup(servers);
    group.Name = "All servers";
    client.UpdateCredentialGroup(group);

    var hierarchy = client.GetDatabaseHierarchy();
    Assert.Equal(root, hierarchy.Id);
    var top = Assert.Single(hierarchy.Children);
    Assert.Equal("All servers", top.Name);
    Assert.Equal("web01", Assert.Single(Assert.Single(top.Children).Credentials).Name);

    client.DeleteCredentialGroup(servers, "cleanup");
    Assert.Empty(client.GetDatabaseHierarchy().Children);
    Assert.Throws<WebException>(() => client.GetCredentialGroup(linux));
  }

  [Fact]
  public void RefusedLoginThrowsTheServersReason()
  {
    using var client = Client("wrong");
    var ex = Assert.Throws<PassManAuthException>(() => client.GetRootCredentialGroupId());
    Assert.Equal("The user name or password is incorrect.", ex.Message);
  }

  [Fact]
  public void NoServerThrowsUnableToConnect()
  {
    var url = _server.Url;
    _server.Dispose();
    using var client = new PassManClient(url + "/token", url + "/api", "alice", Secure("s3cret"));
    Assert.Throws<UnableToConnectException>(() => client.GetRootCredentialGroupId());
  }
}
