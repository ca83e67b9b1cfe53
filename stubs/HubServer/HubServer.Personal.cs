// Stand-in for the personal Hub's own API (api/v1, as the personal Hub client SDK's stand-in calls it,
// stubs/Daldevel.Hub.Clients/HubPersonalClient.cs), part of HubServer (see HubServer.cs): the signed-in account's user
// record with its data key (--data-key, Base64; a new one at start otherwise) encrypted for the account's key pair,
// the server information, the account's settings and favourites, and its entries: one file an entry in the folder
// --personal-entries names, the file's name the entry's ID, its text the entry's data as the personal Hub keeps it
// (encrypted with the data key, Base64). Every route wants an access token the sign-in service issued (HubServer.Api.cs).
using System.Text.Json.Nodes;
using Daldevel.Cryptography;

public static partial class HubServer
{
    private static void MapHubPersonal(WebApplication app, Hub hub)
    {
        var dataKey = app.Configuration["data-key"] is { } key ? Convert.FromBase64String(key) : Managed.GenerateKey();
        var entries = app.Configuration["personal-entries"];
        var version = app.Configuration["version"] ?? "2.0.0.0";
        JsonObject favorites = null;

        app.MapGet("/api/v1/user", () => Results.Json(new
        {
            userId = hub.UserID, email = hub.User, dkPrivateKey = Convert.ToBase64String(Managed.EncryptAsymmetric(dataKey, hub.Keys.PublicKey)),
        }));
        app.MapGet("/api/v1/server-information", () => Results.Json(new { serverVersion = version }));
        app.MapGet("/api/v1/user/settings", () => Results.Json(new { }));
        app.MapGet("/api/v1/entries", () => Results.Json(
            (entries != null && Directory.Exists(entries) ? Directory.GetFiles(entries) : []).Select(file => new
            {
                id = Path.GetFileName(file), data = File.ReadAllText(file), modificationDate = File.GetLastWriteTimeUtc(file), timestamp = File.GetLastWriteTimeUtc(file),
            })));
        // The account's favourites as last saved (encrypted with the data key); none before.
        app.MapGet("/api/v1/user/favorites", () => favorites != null ? Results.Json(favorites) : Results.NotFound());
        app.MapPut("/api/v1/user/favorites", async (HttpRequest r) =>
        {
            favorites = await Body(r);
            return Results.Ok();
        });
    }
}
