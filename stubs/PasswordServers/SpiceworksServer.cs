// Stand-in: a small working Spiceworks server for Daldevel.SpiceworksManagement (013). It signs its one
// account in with the login form (a redirect into the application and a session cookie; the login page
// again when refused) and serves the device and group lists of its API as XML to signed-in sessions.
// The devices and groups are the ones the test adds.
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace PasswordServers;

public sealed class SpiceworksServer : StubServer
{
  private const string SessionCookie = "spiceworks_session";
  private readonly List<XElement> _devices = [];
  private readonly List<XElement> _groups = [];
  private readonly string _password;
  private readonly HashSet<string> _sessions = [];
  private readonly string _username;

  public SpiceworksServer(string username, string password)
  {
    _username = username;
    _password = password;
    Start(app =>
    {
      app.MapPost("/pro_users/login", async (HttpContext context) =>
      {
        var form = await context.Request.ReadFormAsync();
        if (form["pro_user[email]"] != _username || form["pro_user[password]"] != _password)
        {
          return Results.Content("<html><body><p>Invalid email or password.</p><form action=\"/pro_users/login\" method=\"post\"></form></body></html>", "text/html");
        }
        var session = Guid.NewGuid().ToString("N");
        lock (Sync) _sessions.Add(session);
        context.Response.Cookies.Append(SessionCookie, session);
        return Results.Redirect("/dashboard");
      });
      app.MapGet("/api/devices.xml", (HttpRequest request) => Records(request, _devices));
      app.MapGet("/api/groups.xml", (HttpRequest request) => Records(request, _groups));
    });
  }

  public void AddDevice(string name, string description, string autoTag)
  {
    lock (Sync) _devices.Add(new XElement("record", Id(_devices), new XElement("name", name), new XElement("description", description), new XElement("auto-tag", autoTag)));
  }

  public void AddGroup(string name)
  {
    lock (Sync) _groups.Add(new XElement("record", Id(_groups), new XElement("name", name)));
  }

  private static XElement Id(List<XElement> records) => new("id", new XAttribute("type", "integer"), records.Count + 1);

  /// <summary>
  /// A session that isn't signed in is refused.
  /// </summary>
  private IResult Records(HttpRequest request, List<XElement> records)
  {
    lock (Sync)
    {
      if (!request.Cookies.TryGetValue(SessionCookie, out var session) || !_sessions.Contains(session))
      {
        return Results.Content("<html><body>You need to log in.</body></html>", "text/html", statusCode: 401);
      }
      return Results.Content(new XDocument(new XElement("records", new XAttribute("type", "array"), records)).ToString(), "application/xml");
    }
  }
}
