// Stand-in: a small working PassMan server for PassMan.Client (019). It issues tokens for its one
// account at /token and serves the credential and credential-group routes under /api, keeping the
// groups and credentials it is sent in memory.
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace PasswordServers;

public sealed class PassManServer : StubServer
{
  private readonly Dictionary<Guid, JsonObject> _credentials = [];
  private readonly Dictionary<Guid, JsonObject> _groups = [];
  private readonly string _password;
  private readonly HashSet<string> _tokens = [];
  private readonly string _username;

  public PassManServer(string username, string password)
  {
    _username = username;
    _password = password;
    _groups[RootId] = new JsonObject { ["Id"] = RootId.ToString(), ["Name"] = "Root", ["ParentId"] = null };
    Start(Map);
  }

  public Guid RootId { get; } = Guid.NewGuid();

  /// <summary>
  /// The address of the token endpoint.
  /// </summary>
  public string TokenUrl => Url + "/token";

  /// <summary>
  /// The address the service routes stand under.
  /// </summary>
  public string ServiceUrl => Url + "/api";

  /// <summary>
  /// Reads the JSON body whatever its content type: the client sends its content type with the
  /// first request of a client only.
  /// </summary>
  private static async Task<JsonObject> Body(HttpRequest request) => (JsonObject)(await JsonNode.ParseAsync(request.Body))!;

  private static IResult Error(int status, string description)
    => Results.Json(new JsonObject { ["error"] = "invalid_request", ["error_description"] = description }, statusCode: status);

  private static Guid? IdOf(JsonNode? node) => Guid.TryParse(node?.ToString(), out var id) ? id : null;

  private void Map(WebApplication app)
  {
    app.MapPost("/token", async (HttpRequest request) =>
    {
      var form = await request.ReadFormAsync();
      if (form["grant_type"] != "password" || form["username"] != _username || form["password"] != _password)
      {
        return Results.Json(new JsonObject { ["error"] = "invalid_grant", ["error_description"] = "The user name or password is incorrect." }, statusCode: 400);
      }
      var token = Guid.NewGuid().ToString("N");
      lock (Sync) _tokens.Add(token);
      return Results.Json(new JsonObject { ["access_token"] = token, ["token_type"] = "bearer", ["expires_in"] = 3600 });
    });

    var api = app.MapGroup("/api").AddEndpointFilter(async (context, next) =>
    {
      lock (Sync)
      {
        if (!_tokens.Contains(context.HttpContext.Request.Headers.Authorization.ToString()))
        {
          return Error(401, "Authorization has been denied for this request.");
        }
      }
      return await next(context);
    });

    api.MapGet("/credentialgroup/root", () => Results.Json(RootId));
    api.MapGet("/credentialgroup", () => { lock (Sync) return Results.Json(Tree(RootId)); });
    api.MapGet("/credentialgroup/{id:guid}", (Guid id) =>
    {
      lock (Sync) return _groups.ContainsKey(id) ? Results.Json(Tree(id)) : Error(404, "The credential group does not exist.");
    });
    api.MapPost("/credentialgroup", async (HttpRequest request) =>
    {
      var group = await Body(request);
      lock (Sync)
      {
        if (IdOf(group["ParentId"]) is not { } parent || !_groups.ContainsKey(parent))
        {
          return Error(400, "The parent group does not exist.");
        }
        return Results.Json(Store(_groups, Guid.NewGuid(), group));
      }
    });
    api.MapPut("/credentialgroup/{id:guid}", async (Guid id, HttpRequest request) =>
    {
      var group = await Body(request);
      lock (Sync)
      {
        if (!_groups.ContainsKey(id))
        {
          return Error(404, "The credential group does not exist.");
        }
        if (id != RootId && (IdOf(group["ParentId"]) is not { } parent || !_groups.ContainsKey(parent)))
        {
          return Error(400, "The parent group does not exist.");
        }
        Store(_groups, id, group);
        return Results.NoContent();
      }
    });
    api.MapDelete("/credentialgroup/{id:guid}", (Guid id) =>
    {
      lock (Sync)
      {
        if (id == RootId || !_groups.ContainsKey(id))
        {
          return Error(id == RootId ? 400 : 404, id == RootId ? "The root group cannot be deleted." : "The credential group does not exist.");
        }
        DeleteGroup(id);
        return Results.NoContent();
      }
    });

    api.MapPost("/credential", async (HttpRequest request) =>
    {
      var credential = await Body(request);
      lock (Sync)
      {
        if (IdOf(credential["GroupId"]) is not { } group || !_groups.ContainsKey(group))
        {
          return Error(400, "The credential group does not exist.");
        }
        return Results.Json(Store(_credentials, Guid.NewGuid(), credential));
      }
    });
    api.MapGet("/credential/{id:guid}", (Guid id) =>
    {
      lock (Sync) return _credentials.TryGetValue(id, out var credential) ? Results.Json(WithoutPassword(credential)) : Error(404, "The credential does not exist.");
    });
    api.MapPut("/credential/{id:guid}", async (Guid id, HttpRequest request) =>
    {
      var credential = await Body(request);
      lock (Sync)
      {
        if (!_credentials.TryGetValue(id, out var old))
        {
          return Error(404, "The credential does not exist.");
        }
        if (IdOf(credential["GroupId"]) is not { } group || !_groups.ContainsKey(group))
        {
          return Error(400, "The credential group does not exist.");
        }
        // A credential read back comes without its password: an update that sends none keeps it.
        credential["Password"] ??= old["Password"]?.DeepClone();
        Store(_credentials, id, credential);
        return Results.NoContent();
      }
    });
    api.MapDelete("/credential/{id:guid}", (Guid id) =>
    {
      lock (Sync) return _credentials.Remove(id) ? Results.NoContent() : Error(404, "The credential does not exist.");
    });
    api.MapPost("/credential/{id:guid}/password", (Guid id) =>
    {
      lock (Sync) return _credentials.TryGetValue(id, out var credential) ? Results.Json(credential["Password"]?.ToString()) : Error(404, "The credential does not exist.");
    });
  }

  private void DeleteGroup(Guid id)
  {
    foreach (var child in _groups.Values.Where(g => IdOf(g["ParentId"]) == id).Select(g => IdOf(g["Id"])!.Value).ToList())
    {
      DeleteGroup(child);
    }
    foreach (var credential in _credentials.Where(c => IdOf(c.Value["GroupId"]) == id).Select(c => c.Key).ToList())
    {
      _credentials.Remove(credential);
    }
    _groups.Remove(id);
  }

  /// <summary>
  /// Keeps what was sent under the given ID, without the nested lists a group is read with.
  /// </summary>
  private static Guid Store(Dictionary<Guid, JsonObject> store, Guid id, JsonObject item)
  {
    item.Remove("Children");
    item.Remove("Credentials");
    item["Id"] = id.ToString();
    store[id] = item;
    return id;
  }

  /// <summary>
  /// A group with its credentials (without passwords) and its child groups, nested.
  /// </summary>
  private JsonObject Tree(Guid id)
  {
    var group = (JsonObject)_groups[id].DeepClone();
    group["Credentials"] = new JsonArray(_credentials.Values.Where(c => IdOf(c["GroupId"]) == id).Select(c => (JsonNode)WithoutPassword(c)).ToArray());
    group["Children"] = new JsonArray(_groups.Values.Where(g => IdOf(g["ParentId"]) == id).Select(g => (JsonNode)Tree(IdOf(g["Id"])!.Value)).ToArray());
    return group;
  }

  private static JsonObject WithoutPassword(JsonObject credential)
  {
    var copy = (JsonObject)credential.DeepClone();
    copy.Remove("Password");
    return copy;
  }
}
