// Stand-in for the maker's server (the server data source's), which can't be had: its web API as the core's client
// stand-in calls it (011 src/Daldevel/Server/ApiWrapper/RDMSWebClient.cs): one JSON POST to api/<call name> with the
// call's arguments as the body, answered with the call's result. Only the calls a server data source makes to sign in
// and to list, add, edit and delete its entries (and the entry states, data source information, user, role and
// application lists and sign-out its load asks for, the edit lock and check-out an edit reads and the lock it takes and releases,
// the entry states a delete clears and the log entry it writes). One account (--user, --password), one vault, Default,
// the entries' edit locks and the log entries written, kept in memory.
// Sign-in: LoginOAuth with a refresh token the server gave answers new tokens; without one it answers a code and the
// address where the user signs in (a POST of username and password there, as the browser's form would send them);
// asked again with the code it answers Busy until then, the tokens once the account signed in, and a refusal for a
// wrong user name or password. Every other call but GetPublicWebInstanceInformation wants an access token it gave.
// Settings: --urls (e.g. http://127.0.0.1:5090), --version (the version it answers, 2024.3.0.0 if none), --user, --password.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

public static class RDMSServer
{
    // SaveResult and ServerLoginResult values of the core's data model, and its edit lock's ConnectionStateType.
    private const int Success = 1, AccessDenied = 2, NotFound = 6, Busy = 14, LockEdit = 1;

    public static void Main(string[] args) => Create(args).Run();

    public static WebApplication Create(string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        string user = app.Configuration["user"], password = app.Configuration["password"], version = app.Configuration["version"] ?? "2024.3.0.0";
        var userID = Guid.NewGuid();
        var vault = new JsonObject { ["ID"] = Guid.NewGuid(), ["Name"] = "Default", ["Description"] = "" };
        var entries = new ConcurrentDictionary<Guid, JsonObject>();
        var log = new ConcurrentQueue<JsonObject>();
        var cacheID = Guid.NewGuid().ToString();
        // Sign-ins under way by code: null while the user hasn't signed in, else whether the password was right.
        var signIns = new ConcurrentDictionary<string, bool?>();
        var refreshTokens = new ConcurrentDictionary<string, bool>();
        var accessTokens = new ConcurrentDictionary<string, bool>();

        app.Use(async (context, next) =>
        {
            var call = context.Request.Path.Value?.Replace("/api/", "");
            if (call is not ("GetPublicWebInstanceInformation" or "LoginOAuth") && context.Request.Path.StartsWithSegments("/api")
                && !accessTokens.ContainsKey(context.Request.Headers.Authorization.ToString().Replace("Bearer ", "")))
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
            else
                await next();
        });

        app.MapPost("/api/GetPublicWebInstanceInformation", () => Answer(Success, new JsonObject { ["Version"] = version }));
        app.MapPost("/api/LoginOAuth", async (HttpRequest r) =>
        {
            var body = await Body(r);
            var code = (string)body["Code"];
            if (code != null)
            {
                if (!signIns.TryGetValue(code, out var signedIn))
                    return Answer(NotFound);
                if (signedIn == null)
                    return Results.Json(new JsonObject { ["Result"] = Busy, ["Code"] = code });
                signIns.TryRemove(code, out _);
                if (signedIn == false)
                    return Results.Json(new JsonObject { ["Result"] = AccessDenied, ["ErrorMessage"] = "The user name or password is incorrect." });
            }
            else if (!refreshTokens.ContainsKey((string)body["RefreshToken"] ?? ""))
            {
                code = Token();
                signIns[code] = null;
                return Results.Json(new JsonObject { ["Result"] = Busy, ["Code"] = code, ["SignInUrl"] = $"{r.Scheme}://{r.Host}/signin?code={code}" });
            }

            var tokens = new JsonObject { ["AccessToken"] = Token(), ["RefreshToken"] = (string)body["RefreshToken"] ?? Token() };
            accessTokens[(string)tokens["AccessToken"]] = true;
            refreshTokens[(string)tokens["RefreshToken"]] = true;
            var account = new JsonObject { ["UserSecurity"] = new JsonObject { ["ID"] = userID, ["Name"] = user, ["IsAdministrator"] = true } };
            return Results.Json(new JsonObject
            {
                ["Result"] = Success, ["Tokens"] = tokens,
                ["Login"] = new JsonObject { ["Result"] = Success, ["UserEntity"] = account, ["ServerVersion"] = version, ["Repositories"] = new JsonArray(vault.DeepClone()) }
            });
        });
        // The sign-in page's form: a wrong user name or password refuses the sign-in.
        app.MapPost("/signin", async (HttpRequest r, string code) =>
        {
            var form = await r.ReadFormAsync();
            if (!signIns.ContainsKey(code))
                return Results.NotFound();
            signIns[code] = form["username"] == user && form["password"] == password;
            return Results.Text(signIns[code] == true ? "Signed in." : "The user name or password is incorrect.");
        });

        app.MapPost("/api/GetPrivateWebInstanceInformation", () => Answer(Success, new JsonObject()));
        app.MapPost("/api/GetDataSourceInfo", () => Answer(Success, new JsonObject()));
        app.MapPost("/api/LogOut", (HttpRequest r) => Answer(accessTokens.TryRemove(r.Headers.Authorization.ToString().Replace("Bearer ", ""), out _) ? Success : NotFound));
        app.MapPost("/api/GetUsersList", () => Answer(Success, new JsonArray(new JsonObject { ["ID"] = userID, ["Name"] = user, ["IsAdministrator"] = true, ["IsEnabled"] = true })));
        app.MapPost("/api/GetApplicationsList", () => Answer(Success, new JsonArray()));
        app.MapPost("/api/GetRoles", () => Answer(Success, new JsonArray()));
        app.MapPost("/api/GetRepositories", () => Answer(Success, new JsonArray(vault.DeepClone())));
        app.MapPost("/api/GetRepository", () => Answer(Success, vault.DeepClone()));
        app.MapPost("/api/GetCacheValues", () => Answer(Success, new JsonObject { ["ConnectionCacheID"] = cacheID }));
        app.MapPost("/api/GetData", () => Answer(Success, new JsonObject
        {
            ["CacheID"] = cacheID, ["IncludeConnections"] = true, ["RepositoryID"] = vault["ID"]?.DeepClone(), ["Repository"] = vault.DeepClone(),
            ["Connections"] = new JsonArray(entries.Values.Select(e => e.DeepClone()).ToArray())
        }));
        app.MapPost("/api/GetEntrySensitive", async (HttpRequest r) =>
            entries.TryGetValue((Guid)(await Body(r))["entryId"], out var entry) ? Answer(Success, entry.DeepClone()) : Answer(NotFound));
        app.MapPost("/api/SaveConnection", async (HttpRequest r) =>
        {
            var entry = (JsonObject)(await Body(r))["connection"];
            entries[(Guid)entry["ID"]] = (JsonObject)entry.DeepClone();
            cacheID = Guid.NewGuid().ToString();
            return Answer(Success);
        });
        // Entry states: the edit lock an entry's editor takes (LockEdit) until it is closed or the entry deleted
        // (ReleaseLockEdit), who and when, as the core's ConnectionStateInformationDetail is read; the server keeps no
        // check-outs and no open sessions (CheckOut and the session states aren't served), so CheckIn and
        // MarkAsClosedRunnings, which a delete calls first, have none to clear, and GetCheckOut answers none.
        var locks = new ConcurrentDictionary<Guid, JsonObject>();
        app.MapPost("/api/LockEdit", async (HttpRequest r) =>
        {
            var id = (Guid)(await Body(r))["connectionID"];
            if (!entries.ContainsKey(id))
                return Answer(NotFound);
            locks[id] = new JsonObject
            {
                ["ConnectionID"] = id, ["State"] = LockEdit, ["UserID"] = userID, ["CreationUsername"] = user, ["CreationLoggedUserName"] = user,
                ["CreationDate"] = DateTime.UtcNow, ["RepositoryID"] = vault["ID"]?.DeepClone()
            };
            return Answer(Success);
        });
        app.MapPost("/api/GetLockEdit", async (HttpRequest r) => Answer(Success, locks.GetValueOrDefault((Guid)(await Body(r))["connectionID"])?.DeepClone()));
        app.MapPost("/api/GetCheckOut", () => Answer(Success));
        app.MapPost("/api/GetAllConnectionStates", () => Answer(Success, new JsonArray(locks.Values.Select(l => l.DeepClone()).ToArray())));
        app.MapPost("/api/ReleaseLockEdit", async (HttpRequest r) =>
        {
            var id = (Guid)(await Body(r))["connectionID"];
            locks.TryRemove(id, out _);
            return Answer(entries.ContainsKey(id) ? Success : NotFound);
        });
        foreach (var call in new[] { "CheckIn", "MarkAsClosedRunnings" })
            app.MapPost("/api/" + call, async (HttpRequest r) => Answer(entries.ContainsKey((Guid)(await Body(r))["connectionID"]) ? Success : NotFound));
        app.MapPost("/api/DeleteConnection", async (HttpRequest r) =>
        {
            if (!entries.TryRemove(Guid.Parse((string)(await Body(r))["connectionId"]), out _))
                return Answer(NotFound);
            cacheID = Guid.NewGuid().ToString();
            return Answer(Success);
        });
        // The entry of the server's log a delete writes (the entry, who, when, what).
        app.MapPost("/api/AddLogEntry", async (HttpRequest r) =>
        {
            log.Enqueue((JsonObject)(await Body(r))["logEntry"]?.DeepClone());
            return Answer(Success);
        });

        return app;
    }

    private static string Token() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16));

    private static IResult Answer(int result, JsonNode data = null) => Results.Json(new JsonObject { ["Result"] = result, ["Data"] = data });

    // Names as the client sends them, in any case (its anonymous arguments are camel case, its types' members Pascal case).
    private static async Task<JsonObject> Body(HttpRequest request) =>
        (JsonObject)JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync(), new JsonNodeOptions { PropertyNameCaseInsensitive = true }) ?? new JsonObject();
}
