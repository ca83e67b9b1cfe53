// Stand-in: the common start of the password servers in stubs/PasswordServers, which replace servers
// that can't be had. Each listens on 127.0.0.1 on a free port and keeps what it is sent in memory.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace PasswordServers;

public abstract class StubServer : IDisposable
{
  private WebApplication? _app;

  /// <summary>
  /// The server's address, such as http://127.0.0.1:40123, without a trailing slash.
  /// </summary>
  public string Url { get; private set; } = "";

  /// <summary>
  /// Guards the server's state: requests run in parallel.
  /// </summary>
  protected object Sync { get; } = new();

  public void Dispose()
  {
    _app?.StopAsync().GetAwaiter().GetResult();
    _app = null;
  }

  /// <summary>
  /// Maps the routes and starts listening; derived constructors call it last.
  /// </summary>
  protected void Start(Action<WebApplication> map)
  {
    var builder = WebApplication.CreateSlimBuilder();
    builder.WebHost.UseUrls("http://127.0.0.1:0");
    builder.Logging.ClearProviders();
    _app = builder.Build();
    map(_app);
    _app.StartAsync().GetAwaiter().GetResult();
    Url = _app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
  }
}
