// Stand-in for the Hub server (its REST API under /api/hub/v1) and for the sign-in service that issues the
// bearer tokens it accepts. The real server can't be had. Everything is kept in memory, as the client sends it.
// Settings: --urls (e.g. http://127.0.0.1:5080), --masterkey, --version (major 1: the client signs in with an
// RSA-wrapped session key and the master key, checked here; otherwise a V2 server, which hands out the company
// key encrypted with the master key), --refresh-token (the one refresh token the sign-in service knows), --signing-key
// (the sign-in service's RSA key, PKCS#8 in Base64, which signs its tokens; a new one at start otherwise).
// Values sent encrypted stay encrypted: V1 values are encrypted with the sending session's key.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

public static partial class HubServer
{
    // SaveResult values of the Hub's data model.
    private const int Success = 1, NotFound = 6, InvalidMasterKey = 12;
    private const string Api = "/api/hub/v1";

    public static void Main(string[] args) => Create(args).Run();

    public static WebApplication Create(string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        string masterKey = app.Configuration["masterkey"], version = app.Configuration["version"] ?? "2.0.0.0";
        var isV1 = version.Split('.')[0] == "1";
        var refreshToken = app.Configuration["refresh-token"];
        var accessTokens = new HashSet<string>();
        var rsa = RSA.Create(2048);
        if (app.Configuration["signing-key"] is { } signingKey)
            rsa.ImportPkcs8PrivateKey(Convert.FromBase64String(signingKey), out _);
        var publicKey = rsa.ExportParameters(false);
        var encryptedCompanyKey = EncryptWithPassword(RandomNumberGenerator.GetBytes(32), masterKey ?? "");
        var userID = Guid.NewGuid();
        var repositories = new ConcurrentDictionary<Guid, JsonObject>();
        var entries = new ConcurrentDictionary<Guid, JsonObject>();
        var pages = new ConcurrentDictionary<Guid, JsonObject>();

        // The sign-in service: discovery, the device grant (HubServer.Api.cs), and a new access token for the known refresh token.
        var hub = MapHubApi(app, rsa);
        MapDrive(app, hub);
        MapHubPersonal(app, hub);
        app.MapGet("/.well-known/openid-configuration", (HttpRequest r) => Results.Json(Discovery($"{r.Scheme}://{r.Host}")));
        app.MapPost("/connect/token", async (HttpRequest r) =>
        {
            var form = await r.ReadFormAsync();
            if (form["grant_type"] == DeviceGrant)
                return DeviceToken(hub, rsa, $"{r.Scheme}://{r.Host}", form);
            lock (accessTokens)
            {
                // An unknown refresh token gets no tokens, and no content.
                if (form["grant_type"] != "refresh_token" || form["refresh_token"] != refreshToken)
                    return Results.NoContent();
                var access = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
                accessTokens.Add(access);
                return Results.Json(new { access_token = access, refresh_token = refreshToken, token_type = "Bearer", expires_in = 3600 });
            }
        });

        // Every API route but the server information wants an access token that the sign-in service issued.
        app.Use(async (context, next) =>
        {
            var path = context.Request.Path;
            bool known;
            lock (accessTokens) known = accessTokens.Contains(context.Request.Headers.Authorization.ToString().Replace("Bearer ", ""));
            if (path.StartsWithSegments(Api) && !path.StartsWithSegments(Api + "/server-information") && !known)
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
            else
                await next();
        });

        app.MapGet(Api + "/server-information", () => Answer(Success, new JsonObject
        {
            ["isEnabled"] = true,
            ["version"] = version,
            ["publicKey"] = new JsonObject { ["modulus"] = Convert.ToHexString(publicKey.Modulus), ["exponent"] = Convert.ToHexString(publicKey.Exponent) }
        }));

        app.MapPost(Api + "/tokens", async (HttpRequest r) =>
        {
            var login = await Body(r);
            if (isV1 && !IsMasterKey(login, rsa, masterKey))
                return Answer(InvalidMasterKey);
            return Answer(Success, new JsonObject
            {
                ["id"] = Guid.NewGuid(),
                ["encryptedCompanyKey"] = isV1 ? null : Convert.ToBase64String(encryptedCompanyKey),
                ["userAccount"] = new JsonObject { ["user"] = new JsonObject { ["id"] = userID, ["displayName"] = "Administrator", ["isAdministrator"] = true } }
            });
        });

        // Vaults; a vault's root folder has the vault's ID.
        app.MapGet(Api + "/repositories", () => Answer(Success, new JsonArray(repositories.Values.Select(v => v.DeepClone()).ToArray())));
        app.MapPost(Api + "/repositories", async (HttpRequest r) => Store(repositories, Guid.NewGuid(), await Body(r)));
        app.MapGet(Api + "/repositories/{id:guid}", (Guid id) => repositories.TryGetValue(id, out var vault) ? Answer(Success, vault.DeepClone()) : Answer(NotFound));
        app.MapPut(Api + "/repositories/{id:guid}", async (Guid id, HttpRequest r) => repositories.ContainsKey(id) ? Store(repositories, id, await Body(r)) : Answer(NotFound));
        app.MapDelete(Api + "/repositories/{id:guid}", (Guid id) =>
        {
            if (!repositories.TryRemove(id, out _))
                return Answer(NotFound);
            foreach (var entry in entries.Where(e => (Guid?)e.Value["parentFolderID"] == id))
                entries.TryRemove(entry.Key, out _);
            return Answer(Success);
        });

        // Entries: a JSON body, or a multipart form with the entry and its document's bytes.
        app.MapPost(Api + "/folders/{id:guid}/child-entries", async (Guid id, HttpRequest r) =>
        {
            if (!repositories.ContainsKey(id))
                return Answer(NotFound);
            JsonObject entry;
            if (r.HasFormContentType)
            {
                var form = await r.ReadFormAsync();
                var file = form.Files["document-content"];
                using var content = new MemoryStream();
                await file.CopyToAsync(content);
                entry = (JsonObject)JsonNode.Parse(form["entry"].ToString());
                entry["document"] = new JsonObject
                {
                    ["filename"] = file.FileName, ["mediaType"] = file.ContentType, ["extension"] = Path.GetExtension(file.FileName),
                    ["content"] = Convert.ToBase64String(content.ToArray()), ["size"] = content.Length
                };
            }
            else
            {
                entry = await Body(r);
            }
            entry["parentFolderID"] = id;
            return Store(entries, Guid.NewGuid(), entry);
        });
        app.MapGet(Api + "/entries/{id:guid}/rdm", (Guid id, bool? ignoreSensitiveProperties) =>
        {
            if (!entries.TryGetValue(id, out var stored))
                return Answer(NotFound);
            var entry = (JsonObject)stored.DeepClone();
            // Without sensitive properties: no password, and no property whose type has the Sensitive bit.
            if (ignoreSensitiveProperties == true)
            {
                (entry["credentials"] as JsonObject)?.Remove("password");
                if (entry["properties"] is JsonArray properties)
                    foreach (var property in properties.Where(p => (((int?)p?["propertyTypeID"] ?? 0) & 1) == 1).ToList())
                        properties.Remove(property);
            }
            return Answer(Success, entry);
        });
        app.MapPut(Api + "/entries/{id:guid}", async (Guid id, HttpRequest r) =>
        {
            if (!entries.TryGetValue(id, out var old))
                return Answer(NotFound);
            var entry = await Body(r);
            entry["parentFolderID"] = old["parentFolderID"]?.DeepClone();
            return Store(entries, id, entry);
        });
        app.MapGet(Api + "/entries/{id:guid}/document-content", (Guid id) =>
            entries.TryGetValue(id, out var entry) && entry["document"] is JsonObject document ? Results.Json(document.DeepClone()) : Results.NotFound());

        app.MapPut(Api + "/handbook-pages/{id:guid}", async (Guid id, HttpRequest r) => Store(pages, id, await Body(r)));

        return app;
    }

    private static IResult Answer(int result, JsonNode data = null) => Results.Json(new JsonObject { ["result"] = result, ["data"] = data });

    // Names as clients send them, in any case (the Hub client SDK's are Pascal case).
    private static async Task<JsonObject> Body(HttpRequest request) =>
        (JsonObject)JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync(), new JsonNodeOptions { PropertyNameCaseInsensitive = true });

    private static IResult Store(ConcurrentDictionary<Guid, JsonObject> store, Guid id, JsonObject item)
    {
        item["id"] = id;
        store[id] = item;
        return Answer(Success, item.DeepClone());
    }

    /// <summary>
    /// V1 sign-in: the session key comes RSA-encrypted (PKCS#1 v1.5) as hex of its hex text, the master key
    /// AES-256-CBC-encrypted with it, the 16-byte IV first, as hex.
    /// </summary>
    private static bool IsMasterKey(JsonObject login, RSA rsa, string masterKey)
    {
        try
        {
            var sessionKey = Convert.FromHexString(Encoding.ASCII.GetString(rsa.Decrypt(Convert.FromHexString((string)login["safeSessionKey"]), RSAEncryptionPadding.Pkcs1)));
            var password = Convert.FromHexString((string)login["safePassword"]);
            using var aes = Aes.Create();
            aes.Key = sessionKey;
            return Encoding.UTF8.GetString(aes.DecryptCbc(password.AsSpan(16), password.AsSpan(0, 16))) == masterKey;
        }
        catch (Exception e) when (e is CryptographicException or FormatException or ArgumentException)
        {
            return false;
        }
    }

    /// <summary>
    /// The company key as V2 clients read it: salt (16), nonce (12), tag (16), AES-256-GCM cipher text, under a
    /// key derived from the master key with PBKDF2-SHA256 (100000 rounds).
    /// </summary>
    private static byte[] EncryptWithPassword(byte[] data, string password)
    {
        var result = new byte[16 + 12 + 16 + data.Length];
        RandomNumberGenerator.Fill(result.AsSpan(0, 28));
        var key = Rfc2898DeriveBytes.Pbkdf2(password, result.AsSpan(0, 16), 100000, HashAlgorithmName.SHA256, 32);
        using var aes = new AesGcm(key, 16);
        aes.Encrypt(result.AsSpan(16, 12), data, result.AsSpan(44), result.AsSpan(28, 16));
        return result;
    }
}
