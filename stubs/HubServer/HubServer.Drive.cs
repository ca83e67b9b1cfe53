// Stand-in for the online drive's web API, part of HubServer (see HubServer.cs): the calls its data source makes, in the
// wire form of the online-account SDK's stand-in (011 src/Daldevel/Cloud/ApiWrapper/CloudWebClient.cs): a JSON POST to
// api/<call> with the arguments as the body, a bearer token the sign-in service issued, answered with a result entity
// (result: 1 success, 2 not found) holding its data. The drive's files are those of the folder --drive names; the legacy
// API's file address is served here too (GET and PUT under /drive/).
using System.Text.Json.Nodes;

public static partial class HubServer
{
    private static void MapDrive(WebApplication app, Hub hub)
    {
        var drive = app.Configuration["drive"];
        const string NotOnTheDrive = "The file was not found in the online drive.";

        IResult Call(HttpRequest r, Func<IResult> answer) =>
            hub.Knows(r.Headers.Authorization.ToString().Replace("Bearer ", "")) ? answer() : Results.Unauthorized();
        async Task<string> FileName(HttpRequest r) => Path.Combine(drive ?? "", Path.GetFileName((string)(await Body(r))["fileName"] ?? ""));
        IResult Result(JsonNode data) => Results.Json(new JsonObject { ["result"] = 1, ["data"] = data });
        IResult NotFound() => Results.Json(new JsonObject { ["result"] = 2, ["errorMessage"] = NotOnTheDrive });

        // Signed in: the login result (1, success) with the account's user record.
        app.MapPost("/api/Login", (HttpRequest r) => Call(r, () => Result(new JsonObject
        {
            ["result"] = 1,
            ["userEntity"] = new JsonObject { ["userAccount"] = new JsonObject { ["id"] = hub.UserID, ["email"] = hub.User, ["isEnabled"] = true } },
        })));
        // The drive's data files, by name.
        app.MapPost("/api/GetDriveDataSources", (HttpRequest r) => Call(r, () => Result(new JsonArray(
            (drive != null && Directory.Exists(drive) ? Directory.GetFiles(drive) : []).Select(file => (JsonNode)new JsonObject { ["name"] = Path.GetFileName(file) }).ToArray()))));
        app.MapPost("/api/GetOnlineDriveModifiedDate", async (HttpRequest r) =>
        {
            var file = await FileName(r);
            return Call(r, () => File.Exists(file) ? Result(File.GetLastWriteTimeUtc(file)) : NotFound());
        });
        app.MapPost("/api/GetOnlineDrive", async (HttpRequest r) =>
        {
            var file = await FileName(r);
            return Call(r, () => File.Exists(file) ? Result(new JsonObject { ["data"] = Convert.ToBase64String(File.ReadAllBytes(file)) }) : NotFound());
        });
        // A save: the file written under its name, answered with the save's result (RDMOSaveResult: 1, success).
        app.MapPost("/api/UploadToOnlineDrive", async (HttpRequest r) =>
        {
            var body = await Body(r);
            var file = Path.Combine(drive ?? "", Path.GetFileName((string)body["fileName"] ?? ""));
            return Call(r, () =>
            {
                File.WriteAllBytes(file, Convert.FromBase64String((string)body["data"] ?? ""));
                return Result(1);
            });
        });
        // The legacy API: the file's own address (carrying the caller's token, as a signed address does), which a GET reads
        // (answering 304 when not modified since If-Modified-Since) and a PUT writes.
        app.MapPost("/api/GetDriveConnectionsFileUrl", async (HttpRequest r) =>
        {
            var file = await FileName(r);
            return Call(r, () => Result($"{r.Scheme}://{r.Host}/drive/{Uri.EscapeDataString(Path.GetFileName(file))}?token={Uri.EscapeDataString(r.Headers.Authorization.ToString().Replace("Bearer ", ""))}"));
        });
        string DriveFile(string name, string token) => hub.Knows(token) ? Path.Combine(drive ?? "", Path.GetFileName(name)) : null;
        app.MapGet("/drive/{name}", (string name, string token) => DriveFile(name, token) is not { } file ? Results.StatusCode(403)
            : File.Exists(file) ? Results.File(File.ReadAllBytes(file), "application/octet-stream", lastModified: File.GetLastWriteTimeUtc(file)) : Results.NotFound());
        app.MapPut("/drive/{name}", async (string name, string token, HttpRequest r) =>
        {
            if (DriveFile(name, token) is not { } file)
                return Results.StatusCode(403);
            using (var stream = File.Create(file))
                await r.Body.CopyToAsync(stream);
            return Results.Ok();
        });
    }
}
