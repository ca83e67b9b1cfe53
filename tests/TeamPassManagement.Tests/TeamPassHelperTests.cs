using PasswordServers;
using TeamPassManagement;

namespace TeamPassManagement.Tests;

/// <summary>
/// TeamPassHelper keeps its address and key in static fields, so every test sets them.
/// </summary>
public class TeamPassHelperTests : IDisposable
{
  private readonly TeamPassServer _server = new("key-123");

  public TeamPassHelperTests()
  {
    TeamPassHelper.Uri = _server.Url;
    TeamPassHelper.ApiKey = "key-123";
  }

  public void Dispose() => _server.Dispose();

  [Fact]
  public async Task AddsEditsReadsAndDeletesFolders()
  {
    Assert.NotEmpty(await TeamPassHelper.AddUser("bob", "Bob", "Smith", "pw", "bob@example.org", "0", false, null, false, false, false));
    var servers = await TeamPassHelper.AddFolder("Servers", "0", "0", "0", "0");
    var linux = await TeamPassHelper.AddFolder("Linux", "0", servers, "30", "0");

    Assert.Equal("folder updated", await TeamPassHelper.EditFolder(servers, "All servers", "0", "0"));
    var info = await TeamPassHelper.GetFolderInformation(linux);
    Assert.Equal(("Linux", "30", servers, "All servers"), (info.Title, info.RenewalPeriod, info.ParentID, info.Path));
    var folders = await TeamPassHelper.GetFolders("bob");
    Assert.Equal(["All servers:1", "Linux:2"], folders.Select(f => f.Title + ":" + f.Level));

    Assert.Equal("folder deleted", await TeamPassHelper.DeleteTeamPassFolder([linux]));
    Assert.Null(await TeamPassHelper.GetFolderInformation(linux));
    Assert.Equal("folder deleted", await TeamPassHelper.DeleteFolder(servers));
    Assert.Empty(await TeamPassHelper.GetFolders("bob"));
  }

  [Fact]
  public async Task AddsEditsReadsAndDeletesItems()
  {
    await TeamPassHelper.AddUser("bob", "Bob", "Smith", "pw", "bob@example.org", "0", false, ["r1", "r2"], false, false, false);
    var folder = await TeamPassHelper.AddFolder("Servers", "0", "0", "0", "0");
    var web = await TeamPassHelper.AddItem("web", "pa??word", "front", folder, "admin", "a@example.org", "https://web", ["prod", "eu"], false);
    var db = await TeamPassHelper.AddItem("db", "x", "", folder, "sa", "", "", [], true);

    Assert.Equal(web, await TeamPassHelper.EditItem(web, "web01", "pa??word", "front end", folder, "root", "a@example.org", "https://web", [], false));
    var item = Assert.Single(await TeamPassHelper.GetItemInformation(web));
    Assert.Equal(("web01", "pa??word", "root", folder, "Servers"), (item.Label, item.Password, item.Login, item.FolderID, item.Path));
    Assert.Equal(["web01", "db"], (await TeamPassHelper.GetItemsInFolder(folder)).Select(i => i.Label));
    Assert.Equal(["db", "web01"], (await TeamPassHelper.GetItemsInformation([db, web])).Select(i => i.Label));
    Assert.Equal(2, (await TeamPassHelper.GetUserItems("bob")).Count);

    // DeleteItem can't be awaited: wait for the item to go.
    TeamPassHelper.DeleteItem(db);
    for (var i = 0; i < 100 && (await TeamPassHelper.GetItemInformation(db)).Count > 0; i++) await Task.Delay(50);
    Assert.Equal(["web01"], (await TeamPassHelper.GetItemsInFolder(folder)).Select(i => i.Label));
  }

  [Fact]
  public async Task AddsAUserWithAnEmptyRolesList()
  {
    Assert.NotEmpty(await TeamPassHelper.AddUser("bob", "Bob", "Smith", "pw", "bob@example.org", "0", false, [], true, false, false));
  }

  [Fact]
  public async Task RefusedRequestsGiveEmptyResults()
  {
    Assert.NotEmpty(await TeamPassHelper.AddUser("bob", "Bob", "Smith", "pw", "", "0", true, null, false, false, false));
    Assert.Empty(await TeamPassHelper.AddUser("bob", "Bob", "Smith", "pw", "", "0", true, null, false, false, false));
    Assert.Empty(await TeamPassHelper.AddItem("web", "pw", "", "42", "", "", "", [], false));

    TeamPassHelper.ApiKey = "wrong";
    Assert.Empty(await TeamPassHelper.AddFolder("Servers", "0", "0", "0", "0"));
    Assert.Empty(await TeamPassHelper.GetFolders("bob"));
    Assert.Null(await TeamPassHelper.GetFolderInformation("1"));
  }
}
