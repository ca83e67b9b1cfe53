// Stand-in: a small working replacement of the vault's SOAP web service (SOAP 1.1, document/literal,
// namespace urn:thesecretserver.com), which can't be had here. It keeps users, folders and secrets in
// memory, signs users in with their password (handing out a session token), and serves the calls the
// core's readers make: the token check, the signed-in user, searches, a secret with its fields, the
// check-out state and check-in, and a file field's content. Any other call is answered with a fault.
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace SecretServerSoap;

public sealed class SecretServerSoapServer : IDisposable
{
  private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
  private static readonly XNamespace Ns = "urn:thesecretserver.com";

  private readonly object _sync = new();
  private readonly Dictionary<string, User> _users = new(StringComparer.OrdinalIgnoreCase);
  private readonly Dictionary<string, int> _tokens = [];
  private readonly Dictionary<int, Folder> _folders = [];
  private readonly Dictionary<int, Secret> _secrets = [];
  private int _lastId;
  private WebApplication? _app;

  public record User(int Id, string Name, string Password, string Domain);

  public record Folder(int Id, string Name, int ParentId);

  public record Field(int Id, string Name, string Value, bool IsPassword, byte[]? File = null);

  public sealed class Secret(int id, string name, int folderId, string template, List<Field> fields)
  {
    public int Id { get; } = id;
    public string Name { get; } = name;
    public int FolderId { get; } = folderId;
    public string Template { get; } = template;
    public List<Field> Fields { get; } = fields;
    /// <summary>The user holding the secret checked out, if any.</summary>
    public User? CheckedOutBy { get; set; }
  }

  /// <summary>The service's address, such as http://127.0.0.1:40123/webservices/sswebservice.asmx.</summary>
  public string Url { get; }

  public SecretServerSoapServer()
  {
    var builder = WebApplication.CreateSlimBuilder();
    builder.WebHost.UseUrls("http://127.0.0.1:0");
    builder.Logging.ClearProviders();
    _app = builder.Build();
    _app.MapPost("/{**path}", Handle);
    _app.StartAsync().GetAwaiter().GetResult();
    Url = _app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First() + "/webservices/sswebservice.asmx";
  }

  public void Dispose()
  {
    _app?.StopAsync().GetAwaiter().GetResult();
    _app = null;
  }

  public User AddUser(string name, string password, string domain = "")
  {
    lock (_sync)
    {
      var user = new User(++_lastId, name, password, domain);
      _users[name] = user;
      return user;
    }
  }

  public Folder AddFolder(string name, int parentId = -1)
  {
    lock (_sync)
    {
      var folder = new Folder(++_lastId, name, parentId);
      _folders[folder.Id] = folder;
      return folder;
    }
  }

  /// <summary>Adds a secret; its fields are (name, value, is password) and get their own ids.</summary>
  public Secret AddSecret(string name, int folderId, string template, params (string Name, string Value, bool IsPassword)[] fields)
  {
    lock (_sync)
    {
      var secret = new Secret(++_lastId, name, folderId, template, fields.Select(f => new Field(++_lastId, f.Name, f.Value, f.IsPassword)).ToList());
      _secrets[secret.Id] = secret;
      return secret;
    }
  }

  /// <summary>Adds a file field (such as a private key) to a secret.</summary>
  public Field AddFile(Secret secret, string name, byte[] content)
  {
    lock (_sync)
    {
      var field = new Field(++_lastId, name, "", false, content);
      secret.Fields.Add(field);
      return field;
    }
  }

  private async Task Handle(HttpContext context)
  {
    XElement call;
    try
    {
      var envelope = await XDocument.LoadAsync(context.Request.Body, LoadOptions.None, context.RequestAborted);
      call = envelope.Root!.Element(Soap + "Body")!.Elements().First();
    }
    catch (Exception)
    {
      await Reply(context, Fault("soap:Client", "The request is not a SOAP message."), 400);
      return;
    }

    XElement answer;
    lock (_sync)
    {
      answer = Answer(call);
    }
    await Reply(context, answer, answer.Name == Soap + "Fault" ? 500 : 200);
  }

  private static async Task Reply(HttpContext context, XElement body, int status)
  {
    var envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", body));
    context.Response.StatusCode = status;
    context.Response.ContentType = "text/xml; charset=utf-8";
    await context.Response.WriteAsync(envelope.ToString(SaveOptions.DisableFormatting), Encoding.UTF8);
  }

  private static XElement Fault(string code, string message)
    => new(Soap + "Fault", new XElement("faultcode", code), new XElement("faultstring", message));

  private static string Arg(XElement call, string name) => call.Element(Ns + name)?.Value ?? "";

  private static int IntArg(XElement call, string name) => int.TryParse(Arg(call, name), out var value) ? value : -1;

  private static XElement Errors(params string[] errors) => new(Ns + "Errors", errors.Select(e => new XElement(Ns + "string", e)));

  /// <summary>The call's answer element, or a fault for a call this service doesn't serve.</summary>
  private XElement Answer(XElement call)
  {
    var method = call.Name.LocalName;
    XElement Result(params object[] content) => new(Ns + method + "Response", new XElement(Ns + method + "Result", content));

    if (method == "Authenticate")
    {
      if (!_users.TryGetValue(Arg(call, "username"), out var user) || user.Password != Arg(call, "password")
          || !string.Equals(user.Domain, Arg(call, "domain"), StringComparison.OrdinalIgnoreCase))
      {
        return Result(Errors("Login failed."));
      }
      var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
      _tokens[token] = user.Id;
      return Result(Errors(), new XElement(Ns + "Token", token));
    }

    if (call.Name.Namespace != Ns || !IsServed(method))
    {
      return Fault("soap:Client", "Server did not recognize the value of HTTP Header SOAPAction: urn:thesecretserver.com/" + method + ".");
    }

    if (!_tokens.TryGetValue(Arg(call, "token"), out var userId))
    {
      return Result(Errors("Invalid token"));
    }
    var me = _users.Values.First(u => u.Id == userId);

    switch (method)
    {
      case "GetTokenIsValid":
        return Result(Errors());
      case "WhoAmI":
        return Result(Errors(), new XElement(Ns + "UserId", me.Id), new XElement(Ns + "DisplayName", me.Name));
      case "SearchFolders":
      {
        var term = Arg(call, "folderName");
        return Result(Errors(), new XElement(Ns + "Folders", _folders.Values.Where(f => f.Name.Contains(term, StringComparison.OrdinalIgnoreCase)).Select(f =>
          new XElement(Ns + "Folder", new XElement(Ns + "Id", f.Id), new XElement(Ns + "Name", f.Name), new XElement(Ns + "ParentFolderId", f.ParentId)))));
      }
      case "SearchSecrets":
      case "SearchSecretsByFolder":
      {
        var term = Arg(call, "searchTerm");
        var folderId = method == "SearchSecretsByFolder" ? IntArg(call, "folderId") : (int?)null;
        var found = _secrets.Values.Where(s => s.Name.Contains(term, StringComparison.OrdinalIgnoreCase) && (folderId == null || s.FolderId == folderId));
        return Result(Errors(), new XElement(Ns + "SecretSummaries", found.Select(s => new XElement(Ns + "SecretSummary",
          new XElement(Ns + "SecretId", s.Id), new XElement(Ns + "SecretName", s.Name), new XElement(Ns + "SecretTypeId", 0),
          new XElement(Ns + "SecretTypeName", s.Template), new XElement(Ns + "FolderId", s.FolderId)))));
      }
    }

    if (!_secrets.TryGetValue(IntArg(call, "secretId"), out var secret))
    {
      return Result(Errors("Access Denied"), new XElement(Ns + "SecretError", new XElement(Ns + "ErrorCode", "AccessDenied"), new XElement(Ns + "ErrorMessage", "Access Denied")));
    }

    switch (method)
    {
      case "GetCheckOutStatus":
        return Result(Errors(), new XElement(Ns + "IsCheckedOut", secret.CheckedOutBy != null ? "true" : "false"),
          new XElement(Ns + "CheckOutUserId", secret.CheckedOutBy?.Id ?? 0), new XElement(Ns + "CheckOutUserDisplayName", secret.CheckedOutBy?.Name ?? ""),
          new XElement(Ns + "CheckOutMinutesRemaining", secret.CheckedOutBy != null ? 30 : 0));
      case "CheckIn":
        secret.CheckedOutBy = null;
        return Result(Errors());
      case "DownloadFileAttachmentByItemId":
      {
        var field = secret.Fields.FirstOrDefault(f => f.Id == IntArg(call, "secretItemId") && f.File != null);
        return field == null ? Result(Errors("File not found")) : Result(Errors(), new XElement(Ns + "FileAttachment", Convert.ToBase64String(field.File!)), new XElement(Ns + "FileName", field.Name));
      }
      default: // GetSecret, GetSecretLegacy
        if (secret.CheckedOutBy != null && secret.CheckedOutBy != me)
        {
          return Result(Errors("Secret is checked out"), new XElement(Ns + "SecretError", new XElement(Ns + "ErrorCode", "CheckOutRequired"), new XElement(Ns + "ErrorMessage", "Secret is checked out")));
        }
        return Result(Errors(), new XElement(Ns + "Secret",
          new XElement(Ns + "Name", secret.Name),
          new XElement(Ns + "Items", secret.Fields.Select(f => new XElement(Ns + "SecretItem",
            new XElement(Ns + "Value", f.File != null ? "" : f.Value), new XElement(Ns + "Id", f.Id), new XElement(Ns + "FieldName", f.Name),
            new XElement(Ns + "IsFile", f.File != null ? "true" : "false"), new XElement(Ns + "IsPassword", f.IsPassword ? "true" : "false")))),
          new XElement(Ns + "Id", secret.Id), new XElement(Ns + "SecretTypeId", 0), new XElement(Ns + "FolderId", secret.FolderId),
          new XElement(Ns + "IsWebLauncher", "false")));
    }
  }

  private static bool IsServed(string method) => method is "GetTokenIsValid" or "WhoAmI" or "SearchFolders" or "SearchSecrets" or "SearchSecretsByFolder"
    or "GetCheckOutStatus" or "CheckIn" or "DownloadFileAttachmentByItemId" or "GetSecret" or "GetSecretLegacy";
}
