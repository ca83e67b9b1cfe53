using Daldevel.SpiceworksManagement;
using PasswordServers;

namespace Daldevel.SpiceworksManagement.Tests;

public class SpiceworksManagerTests : IDisposable
{
  private readonly SpiceworksServer _server = new("admin@example.org", "s3cret");

  public void Dispose() => _server.Dispose();

  [Fact]
  public void LogsInAndListsDevicesAndGroups()
  {
    _server.AddDevice("srv01", "File server", "Servers windows");
    _server.AddDevice("pc01", "Desk", "workstations");
    _server.AddGroup("Servers");
    _server.AddGroup("Workstations");

    // The host as a user types it, without a scheme.
    var login = SpiceworksManager.Login(_server.Url.Replace("http://", ""), "admin@example.org", "s3cret");
    Assert.True(login.Result);

    var devices = login.WebClient.GetDevices();
    Assert.Equal("", devices.Message);
    Assert.Equal(["1:srv01:File server", "2:pc01:Desk"], devices.SpiceworksDevices.Select(d => $"{d.Id}:{d.Name}:{d.Description}"));
    Assert.Equal(["servers", "windows"], SpiceworksManager.GetDeviceGroups(devices.SpiceworksDevices[0]));

    var groups = login.WebClient.GetGroups();
    Assert.Equal(["Servers", "Workstations"], groups.SpiceworksGroups.Select(g => g.Name));
  }

  [Fact]
  public void RefusedLoginGivesNoDevices()
  {
    var login = SpiceworksManager.Login(_server.Url, "admin@example.org", "wrong");
    Assert.False(login.Result);

    var devices = login.WebClient.GetDevices();
    Assert.Null(devices.SpiceworksDevices);
    Assert.Equal("401 Unauthorized", devices.Message);
    Assert.Contains("You need to log in.", devices.Xml);
  }

  [Fact]
  public void EmptyListIsNotAFailure()
  {
    var login = SpiceworksManager.Login(_server.Url, "admin@example.org", "s3cret");
    Assert.Empty(login.WebClient.GetGroups().SpiceworksGroups);
  }

  [Fact]
  public void UnreachableServerIsLoggedSilently()
  {
    var url = _server.Url;
    _server.Dispose();
    Exception logged = null;
    void OnLog(object sender, SpiceworksManager.LogEventArgs e) => logged = e.Exception;
    SpiceworksManager.OnLogSilent += OnLog;
    try
    {
      Assert.False(SpiceworksManager.Login(url, "admin@example.org", "s3cret").Result);
      Assert.IsType<HttpRequestException>(logged);
    }
    finally
    {
      SpiceworksManager.OnLogSilent -= OnLog;
    }
  }
}
