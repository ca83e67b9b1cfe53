// Stand-in: a small working TeamPass server for TeamPassManagement (026). It serves the REST API's
// GET routes /api/index.php/{action}/{resource}/{payload}?apikey=KEY, where add and update payloads
// are base64 of ";"-separated fields, and keeps the folders, items and users it is sent in memory.
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace PasswordServers;

public sealed class TeamPassServer : StubServer
{
  private readonly string _apiKey;
  private readonly Dictionary<string, Folder> _folders = [];
  private readonly Dictionary<string, Item> _items = [];
  private readonly Dictionary<string, string> _users = [];
  private int _lastId;

  public TeamPassServer(string apiKey)
  {
    _apiKey = apiKey;
    Start(app => app.MapGet("/api/index.php/{action}/{resource}/{**payload}", (string action, string resource, string payload, HttpRequest request) =>
    {
      if (request.Query["apikey"] != _apiKey)
      {
        return Error(401, "Access not allowed");
      }
      lock (Sync)
      {
        return Handle(action, resource, payload);
      }
    }));
  }

  private static IResult Error(int status, string message) => Results.Json(new JsonObject { ["err"] = message }, statusCode: status);

  private static string[] Fields(string payload) => Encoding.UTF8.GetString(Convert.FromBase64String(payload)).Split(';');

  private static IResult Status(string status, string? key = null, string? id = null)
    => Results.Json(key == null ? new JsonObject { ["status"] = status } : new JsonObject { ["status"] = status, [key] = id });

  private IResult Handle(string action, string resource, string payload)
  {
    switch (action + "/" + resource)
    {
      case "add/folder":
      {
        // title;complexity;parent_id;renewal_period;personal
        var f = Fields(payload);
        if (f[2] != "0" && !_folders.ContainsKey(f[2])) return Error(404, "Parent folder not found");
        var id = NextId();
        _folders[id] = new Folder(id, f[0], f[1], f[2], f[3], f[4]);
        return Status("folder created", "new_folder_id", id);
      }
      case "add/item":
      {
        // label;pw;description;folder_id;login;email;url;tags;anyone_can_modify
        var f = Fields(payload);
        if (!_folders.ContainsKey(f[3])) return Error(404, "Folder not found");
        var id = NextId();
        _items[id] = new Item(id, f[0], f[1], f[2], f[3], f[4], f[5], f[6]);
        return Status("item added", "new_item_id", id);
      }
      case "add/user":
      {
        // login;name;lastname;pw;email;administrated_by;read_only;roles;is_admin;is_manager;personal_folder
        var f = Fields(payload);
        if (f.Length != 11) return Error(400, "User fields missing");
        var login = f[0];
        if (_users.ContainsKey(login)) return Error(409, "User already exists");
        var id = NextId();
        _users[login] = id;
        return Results.Json(new JsonObject { ["new_user_id"] = id, ["status"] = "user added" });
      }
      case "delete/folder":
      {
        var ids = payload.Split(';');
        if (ids.Any(id => !_folders.ContainsKey(id))) return Error(404, "Folder not found");
        foreach (var id in ids) DeleteFolder(id);
        return Status("folder deleted");
      }
      case "delete/item":
        return _items.Remove(payload) ? Status("item deleted") : Error(404, "Item not found");
      case "update/folder":
      {
        // {id}/title;complexity;renewal_period;
        var (id, data) = Split(payload);
        if (!_folders.TryGetValue(id, out var folder)) return Error(404, "Folder not found");
        var f = Fields(data);
        _folders[id] = folder with { Title = f[0], Complexity = f[1], Renewal = f[2] };
        return Status("folder updated");
      }
      case "update/item":
      {
        // {id}/label;pw;description;folder_id;login;email;url;tags;anyone_can_modify
        var (id, data) = Split(payload);
        var f = Fields(data);
        if (!_items.ContainsKey(id)) return Error(404, "Item not found");
        if (!_folders.ContainsKey(f[3])) return Error(404, "Folder not found");
        _items[id] = new Item(id, f[0], f[1], f[2], f[3], f[4], f[5], f[6]);
        return Status("item updated", "item_id", id);
      }
      case "info/folder":
      {
        if (!_folders.TryGetValue(payload, out var folder)) return Error(404, "Folder not found");
        return Results.Json(new JsonObject
        {
          ["title"] = folder.Title, ["personal_folder"] = folder.Personal, ["renewal_period"] = folder.Renewal,
          ["parent_id"] = folder.ParentId, ["path"] = PathOf(folder.ParentId)
        });
      }
      case "read/userfolders":
      {
        if (!_users.ContainsKey(payload)) return Error(404, "User not found");
        var folders = new JsonObject();
        foreach (var folder in _folders.Values)
        {
          folders[folder.Id] = new JsonObject { ["id"] = folder.Id, ["title"] = folder.Title, ["level"] = Level(folder).ToString(), ["access_type"] = "W" };
        }
        return Results.Json(folders);
      }
      case "read/folder":
        return _folders.ContainsKey(payload) ? Results.Json(new JsonArray(_items.Values.Where(i => i.FolderId == payload).Select(ToJson).ToArray())) : Error(404, "Folder not found");
      case "read/items":
        return Results.Json(new JsonArray(payload.Split(';').Where(_items.ContainsKey).Select(id => ToJson(_items[id])).ToArray()));
      case "read/userpw":
      {
        if (!_users.ContainsKey(payload)) return Error(404, "User not found");
        var items = new JsonObject();
        foreach (var item in _items.Values) items[item.Id] = ToJson(item);
        return Results.Json(items);
      }
      default:
        return Error(404, "Unknown action");
    }
  }

  private void DeleteFolder(string id)
  {
    foreach (var child in _folders.Values.Where(f => f.ParentId == id).Select(f => f.Id).ToList()) DeleteFolder(child);
    foreach (var item in _items.Values.Where(i => i.FolderId == id).Select(i => i.Id).ToList()) _items.Remove(item);
    _folders.Remove(id);
  }

  private int Level(Folder folder) => _folders.TryGetValue(folder.ParentId, out var parent) ? Level(parent) + 1 : 1;

  private string NextId() => (++_lastId).ToString();

  /// <summary>
  /// The titles of a folder and its parents, from the top, joined by "/".
  /// </summary>
  private string PathOf(string folderId)
    => _folders.TryGetValue(folderId, out var folder) ? (PathOf(folder.ParentId) + "/" + folder.Title).TrimStart('/') : "";

  /// <summary>
  /// Splits "{id}/{data}": base64 data may itself hold "/".
  /// </summary>
  private static (string Id, string Data) Split(string payload)
  {
    var slash = payload.IndexOf('/');
    return (payload[..slash], payload[(slash + 1)..]);
  }

  private JsonNode ToJson(Item item) => new JsonObject
  {
    ["id"] = item.Id, ["label"] = item.Label, ["description"] = item.Description, ["login"] = item.Login,
    ["email"] = item.Email, ["url"] = item.Url, ["pw"] = item.Password, ["TeamPassFolder_id"] = item.FolderId,
    ["path"] = PathOf(item.FolderId)
  };

  private sealed record Folder(string Id, string Title, string Complexity, string ParentId, string Renewal, string Personal);

  private sealed record Item(string Id, string Label, string Password, string Description, string FolderId, string Login, string Email, string Url);
}
