// Stand-in for the Hub's own REST API (api/v1, as the Hub client SDK calls it) and for the sign-in service's device
// flow, part of HubServer (see HubServer.cs). The sign-in service knows one account (--user, --password), the Hub's
// administrator. A device sign-in is approved when that account signs in at the address the program opens in a
// browser (a POST of the account's user name and password there). At start the server makes the account's key pair,
// the Hub key (given to the account encrypted with its public key), the account's own vault and a shared vault,
// Default. Vaults and entries are kept in memory as the client sends them (entry data stays encrypted with the Hub key).
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Daldevel.Cryptography;

public static partial class HubServer
{
    private const string DeviceGrant = "urn:ietf:params:oauth:grant-type:device_code";

    // Every right a vault grants: the administrator has them all in every vault.
    private static readonly string[] VaultRights = ("AddEntries ApproveCheckout ClearHistory DeleteEntries EditEntries ExecuteEntries ExportEntries " +
        "ForceCheckin ManageAttachments ManageDocumentation ManageVault RestoreEntries TemporaryAccessApprover ViewActivityLogs ViewDeletedEntries " +
        "ViewEntries ViewEntryHistory ViewEntryLogs ViewPassword ViewPasswordHistory ViewSensitive ViewSensitiveHistory ViewVault " +
        "ManageEntryTemplates ManageGlobalImages ManageGlobalMacrosScriptsTools ManageGlobalVpns").Split(' ');

    /// <summary>The sign-in service's account, its device sign-ins and tokens, and the Hub's vaults and entries.</summary>
    private sealed class Hub
    {
        public string User, Password;
        public readonly Guid UserID = Guid.NewGuid(), UserVaultID = Guid.NewGuid(), SystemID = Guid.NewGuid();
        public readonly KeyPair Keys = Managed.GenerateKeyPair();
        public string EncryptedHubKey;
        // Device code -> (user code, the session's public key, approved); access tokens; device key ID -> private key.
        public readonly ConcurrentDictionary<string, (string UserCode, string PublicKey, bool Approved)> Devices = new();
        public readonly HashSet<string> Tokens = new();
        public readonly ConcurrentDictionary<string, string> DeviceKeys = new();
        public readonly ConcurrentDictionary<Guid, JsonObject> Vaults = new();
        public readonly ConcurrentDictionary<Guid, ConcurrentDictionary<Guid, JsonObject>> Entries = new();
        public readonly ConcurrentDictionary<Guid, long> Ticks = new();

        public bool Knows(string token)
        {
            lock (Tokens)
                return Tokens.Contains(token);
        }

        public string NewToken()
        {
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
            lock (Tokens)
                Tokens.Add(token);
            return token;
        }

        public void AddVault(Guid id, JsonObject vault)
        {
            vault["id"] = id;
            Vaults[id] = vault;
            Entries[id] = new();
            Ticks[id] = 1;
        }
    }

    private static object Discovery(string issuer) => new
    {
        issuer, jwks_uri = issuer + "/jwks", token_endpoint = issuer + "/connect/token",
        device_authorization_endpoint = issuer + "/connect/deviceauthorization",
    };

    private static Hub MapHubApi(WebApplication app, RSA rsa)
    {
        var hub = new Hub { User = app.Configuration["user"], Password = app.Configuration["password"] };
        var hubKey = Managed.GenerateKey();
        hub.EncryptedHubKey = Convert.ToBase64String(Managed.EncryptAsymmetric(hubKey, hub.Keys.PublicKey));
        hub.AddVault(hub.UserVaultID, new JsonObject { ["name"] = "User vault", ["type"] = "Personal", ["state"] = "Active" });
        hub.AddVault(Guid.NewGuid(), new JsonObject { ["name"] = "Default", ["type"] = "SharedCloud", ["state"] = "Active" });

        // The sign-in service: its signing key, a device sign-in and its approval at the browser's address.
        var key = rsa.ExportParameters(false);
        app.MapGet("/jwks", () => Results.Json(new { keys = new[] { new { kty = "RSA", use = "sig", kid = "hub", alg = "RS256", n = key.Modulus.EncodeToBase64UrlString(), e = key.Exponent.EncodeToBase64UrlString() } } }));
        app.MapPost("/connect/deviceauthorization", async (HttpRequest r) =>
        {
            var form = await r.ReadFormAsync();
            var (device, user) = (Convert.ToHexString(RandomNumberGenerator.GetBytes(16)), Convert.ToHexString(RandomNumberGenerator.GetBytes(4)));
            hub.Devices[device] = (user, form["public_key"], false);
            return Results.Json(new
            {
                device_code = device, user_code = user, verification_uri = $"{r.Scheme}://{r.Host}/device?user_code={user}", interval = 1,
                expires_in = DateTimeOffset.UtcNow.AddMinutes(10).ToUnixTimeSeconds(),
            });
        });
        app.MapPost("/device", async (HttpRequest r, string user_code) =>
        {
            var form = await r.ReadFormAsync();
            var device = hub.Devices.FirstOrDefault(d => d.Value.UserCode == user_code);
            if (device.Key == null || form["username"] != hub.User || form["password"] != hub.Password)
                return Results.Unauthorized();
            hub.Devices[device.Key] = device.Value with { Approved = true };
            return Results.Text("Signed in.");
        });

        // The Hub's API wants an access token that the sign-in service issued, but for the calls made before sign-in.
        app.Use(async (context, next) =>
        {
            var path = context.Request.Path;
            if (path.StartsWithSegments("/api/v1") && !new[] { "/api/v1/server-configuration", "/api/v1/healthz", "/api/v1/version" }.Contains(path.Value)
                && !hub.Knows(context.Request.Headers.Authorization.ToString().Replace("Bearer ", "")))
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
            else
                await next();
        });

        // The sign-in service's account: the private key kept encrypted with a device's key.
        app.MapPost("/api/v1/account/device-keys", async (HttpRequest r) =>
        {
            var body = await Body(r);
            hub.DeviceKeys[(string)body["deviceKeyId"]] = (string)body["reEncryptedPrivateKey"];
            return Results.Ok();
        });
        app.MapGet("/api/v1/account/encryption-context", (string deviceKeyId) => Results.Json(new
        {
            publicKey = hub.Keys.PublicKey.EncodeToBase64UrlString(), deviceEncryptedPrivateKey = deviceKeyId != null ? hub.DeviceKeys.GetValueOrDefault(deviceKeyId) : null,
        }));

        // Server and sign-in.
        var version = app.Configuration["version"] ?? "2.0.0.0";
        app.MapGet("/api/v1/server-configuration", () => Results.Json(new { }));
        app.MapGet("/api/v1/healthz", () => Results.Json(new { version, status = "Healthy" }));
        app.MapGet("/api/v1/version", () => Results.Text(version));
        app.MapPost("/api/v1/pre-login", () => Results.Json(new { authenticatedUser = Me(hub), encryptedHubKey = hub.EncryptedHubKey }));
        app.MapPost("/api/v1/login", () => Results.Ok());
        app.MapGet("/api/v1/users/me", () => Results.Json(Me(hub)));
        app.MapGet("/api/v1/users", () => Results.Json(new[] { Me(hub) }));
        // No user groups (the one account belongs to none), roles or system-wide grants (it is the administrator).
        app.MapGet("/api/v1/groups", () => Results.Json(Array.Empty<object>()));
        app.MapGet("/api/v1/entry-roles", () => Results.Json(Array.Empty<object>()));
        app.MapGet("/api/v1/system-settings", () => Results.Json(new { }));
        app.MapGet("/api/v1/users/history", () => Results.Json(new[] { new { id = hub.UserID, name = hub.User, email = hub.User } }));
        app.MapGet("/api/v1/transaction-states", () => Results.Json(new
        {
            system = new { id = hub.SystemID, tick = 1 },
            vaults = hub.Ticks.ToDictionary(t => t.Key.ToString(), t => new { id = t.Key, tick = t.Value }),
        }));

        // Vaults: the administrator's rights in each.
        JsonObject Vault(JsonObject vault)
        {
            var copy = (JsonObject)vault.DeepClone();
            copy["aggregatedUserPermissions"] = new JsonObject(VaultRights.Select(right => KeyValuePair.Create(right, (JsonNode)true)));
            return copy;
        }

        app.MapGet("/api/v1/vaults", () => Results.Json(hub.Vaults.Values.Select(Vault)));
        app.MapGet("/api/v1/vaults/{id:guid}", (Guid id) => hub.Vaults.TryGetValue(id, out var vault) ? Results.Json(Vault(vault)) : Results.NotFound());

        // Entries, each with its version, audit and keys; a change moves its vault's tick on.
        ConcurrentDictionary<Guid, JsonObject> VaultEntries(Guid vaultId) => hub.Entries.GetValueOrDefault(vaultId) ?? new();
        app.MapGet("/api/v1/vaults/{id:guid}/entries", (Guid id) => Results.Json(VaultEntries(id).Values));
        app.MapGet("/api/v1/vaults/{id:guid}/entry-states", () => Results.Json(Array.Empty<object>()));
        app.MapGet("/api/v1/vaults/{id:guid}/entries/{entryId:guid}/state", (Guid id, Guid entryId) =>
            VaultEntries(id).TryGetValue(entryId, out var entry) ? Results.Json(new { vaultId = id, entryId, entryName = entry["metadata"]?["name"]?.DeepClone() }) : Results.NotFound());
        app.MapGet("/api/v1/vaults/{id:guid}/entries/{entryId:guid}/password-key", (Guid id, Guid entryId) => Key(VaultEntries(id), entryId, "passwordKey", "sensitiveKey"));
        app.MapGet("/api/v1/vaults/{id:guid}/entries/{entryId:guid}/sensitive-key", (Guid id, Guid entryId) => Key(VaultEntries(id), entryId, "sensitiveKey"));
        app.MapPut("/api/v1/vaults/{id:guid}/entries/{entryId:guid}", async (Guid id, Guid entryId, HttpRequest r) =>
        {
            if (!hub.Entries.TryGetValue(id, out var vaultEntries))
                return Results.NotFound();
            var entry = await Body(r);
            var now = DateTime.UtcNow;
            lock (vaultEntries)
            {
                var old = vaultEntries.GetValueOrDefault(entryId);
                var metadata = entry["metadata"] as JsonObject ?? new JsonObject();
                metadata["version"] = ((int?)old?["metadata"]?["version"] ?? 0) + 1;
                // An entry saved again without keys keeps those it was created with.
                foreach (var name in new[] { "passwordKey", "sensitiveKey" })
                    metadata[name] ??= old?["metadata"]?[name]?.DeepClone();
                entry["metadata"] = metadata;
                entry["audit"] = new JsonObject
                {
                    ["createdBy"] = old?["audit"]?["createdBy"]?.DeepClone() ?? hub.UserID, ["createdDate"] = old?["audit"]?["createdDate"]?.DeepClone() ?? now,
                    ["modifiedBy"] = hub.UserID, ["modifiedDate"] = now,
                };
                entry["id"] = entryId;
                vaultEntries[entryId] = entry;
                hub.Ticks.AddOrUpdate(id, 1, (_, tick) => tick + 1);
                return Results.Json(entry.DeepClone());
            }
        });
        app.MapDelete("/api/v1/vaults/{id:guid}/entries/{entryId:guid}", (Guid id, Guid entryId) =>
        {
            if (!VaultEntries(id).TryRemove(entryId, out _))
                return Results.NotFound();
            hub.Ticks.AddOrUpdate(id, 1, (_, tick) => tick + 1);
            return Results.Ok();
        });

        return hub;
    }

    private static object Me(Hub hub) => new
    {
        id = hub.UserID, name = hub.User, email = hub.User, vaultId = hub.UserVaultID, isEnabled = true, isAdministrator = true, userType = "Administrator",
    };

    /// <summary>An entry's keys (as its metadata holds them, Base64) with its version.</summary>
    private static IResult Key(ConcurrentDictionary<Guid, JsonObject> entries, Guid entryId, params string[] names)
    {
        if (!entries.TryGetValue(entryId, out var entry))
            return Results.NotFound();
        var result = new JsonObject { ["version"] = entry["metadata"]?["version"]?.DeepClone() };
        foreach (var name in names)
            result[name] = entry["metadata"]?[name]?.DeepClone();
        return Results.Json(result);
    }

    private static string Jwt(RSA rsa, JsonObject claims)
    {
        var text = $"{Base64Url(new JsonObject { ["alg"] = "RS256", ["typ"] = "JWT", ["kid"] = "hub" })}.{Base64Url(claims)}";
        return text + "." + rsa.SignData(Encoding.ASCII.GetBytes(text), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1).EncodeToBase64UrlString();
    }

    private static string Base64Url(JsonObject json) => Encoding.UTF8.GetBytes(json.ToJsonString()).EncodeToBase64UrlString();

    /// <summary>
    /// The device grant: pending until the account approves the device sign-in, then an access token, a refresh token
    /// and an ID token (RS256) whose private_key claim is the account's private key encrypted with the session's key,
    /// where the sign-in sent one.
    /// </summary>
    private static IResult DeviceToken(Hub hub, RSA rsa, string issuer, IFormCollection form)
    {
        if (!hub.Devices.TryGetValue(form["device_code"], out var device))
            return Results.Json(new { error = "expired_token" }, statusCode: 400);
        if (!device.Approved)
            return Results.Json(new { error = "authorization_pending" }, statusCode: 400);
        hub.Devices.TryRemove(form["device_code"], out _);

        var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        var claims = new JsonObject
        {
            ["iss"] = issuer, ["sub"] = hub.UserID.ToString(), ["aud"] = (string)form["client_id"], ["iat"] = now, ["exp"] = now + 3600, ["username"] = hub.User,
        };
        // A sign-in that sent no session key (the online drive's) gets no private key.
        if (!string.IsNullOrEmpty(device.PublicKey))
            claims["private_key"] = Managed.EncryptAsymmetric(hub.Keys.PrivateKey, device.PublicKey.DecodeFromBase64Url()).EncodeToBase64UrlString();
        var id = Jwt(rsa, claims);
        // The refresh token is a signed token too, naming its account (rsub).
        var refresh = Jwt(rsa, new JsonObject { ["iss"] = issuer, ["rsub"] = hub.UserID.ToString(), ["iat"] = now, ["jti"] = Guid.NewGuid().ToString() });
        return Results.Json(new
        {
            access_token = hub.NewToken(), refresh_token = refresh, id_token = id,
            token_type = "Bearer", expires_in = 3600,
        });
    }
}
