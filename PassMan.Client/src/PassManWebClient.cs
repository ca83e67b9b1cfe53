using System.Net;
using System.Text;
using System.Text.Json;

namespace PassMan.Client;

/// <summary>
/// A reusable <see cref="WebClient"/> with custom behavior for the PassMan client.
/// </summary>
public class PassManWebClient : WebClient
{
  /// <summary>
  /// Creates a new <see cref="PassManWebClient"/> instance.
  /// </summary>
  public PassManWebClient()
  {
    Encoding = Encoding.UTF8;
  }

  /// <summary>
  /// The cookies accessed by this client, if any.
  /// </summary>
  public CookieContainer CookieContainer { get; } = new();

  /// <summary>
  /// Overridden to store purportedly server-sent error descriptions.
  /// </summary>
  /// <param name="address">The address to query.</param>
  /// <returns>The string returned presuming no exceptions.</returns>
  /// <exception cref="WebException">
  /// The derived executable could receive a service-specific error description.
  /// </exception>
  public new string DownloadString(string address)
  {
    try
    {
      return base.DownloadString(address);
    }
    catch (WebException ex)
    {
      // The response is only present when the server answered; refused or unresolved connections
      // arrive here with it null.
      var reason = (HttpWebResponse?)ex.Response;
      string? responseString = null;
      try
      {
        if (reason != null)
        {
          using var responseStream = reason.GetResponseStream();
          using var reader = new StreamReader(responseStream);
          // The body is expected to be JSON carrying an error description; any other body fails to
          // parse and the message falls back below.
          responseString = JsonSerializer.Deserialize(reader.ReadToEnd(), PassManJsonSerializerContext.Default.PassManErrorResponse)?.ErrorDescription;
        }
      }
      catch (Exception) // #nosec
      {
        // It's understandable to continue after an exception at this point.
      }
      // Runs before the rethrow so that connection failures surface as UnableToConnectException
      // rather than a WebException with a server message.
      CheckConnectionRefused(ex);
      // Message precedence is the server's error description, then the HTTP status text, then the
      // original message; the original stays as the inner exception.
      throw new WebException(responseString ?? reason?.StatusDescription ?? ex.Message, ex);
    }
  }

  /// <summary>
  /// Overridden to store purportedly server-sent error descriptions.
  /// </summary>
  /// <param name="address">The address to contact.</param>
  /// <param name="method">The HTTP method to use.</param>
  /// <param name="data">The data to upload.</param>
  /// <returns>The string returned presuming no exceptions.</returns>
  /// <exception cref="WebException">
  /// The derived executable could receive a service-specific error description.
  /// </exception>
  public new string UploadString(string address, string method, string data)
  {
    try
    {
      return base.UploadString(address, method, data);
    }
    catch (WebException ex)
    {
      // Same handling as DownloadString: the response is null unless the server actually answered.
      var reason = (HttpWebResponse?)ex.Response;
      string? responseString = null;
      try
      {
        if (reason != null)
        {
          using var responseStream = reason.GetResponseStream();
          using var reader = new StreamReader(responseStream);
          responseString = JsonSerializer.Deserialize(reader.ReadToEnd(), PassManJsonSerializerContext.Default.PassManErrorResponse)?.ErrorDescription;
        }
      }
      catch (Exception) // #nosec
      {
        // It's understandable to continue after an exception at this point.
      }
      // Connection failures take priority over any server message, so callers can tell "no server"
      // apart from "server said no".
      CheckConnectionRefused(ex);
      // Callers that need the original response must read it from the inner exception, because
      // this wrapper carries no response of its own.
      throw new WebException(responseString ?? reason?.StatusDescription ?? ex.Message, ex);
    }
  }

  /// <summary>
  /// Overridden to support cookies and a larger timeout. By default, uses 15 minutes.
  /// </summary>
  /// <param name="address">The address to query.</param>
  /// <returns>The self-created web request.</returns>
  protected override WebRequest? GetWebRequest(Uri address)
  {
    // Request a suitable web request
    var request = base.GetWebRequest(address);
    if (request == null)
    {
      return null;
    }

    // Use the shared cookie container
    if (request is HttpWebRequest webRequest)
    {
      // Every request shares this container, so cookies added before the call (such as single
      // sign-on cookies) are sent with it.
      webRequest.CookieContainer = CookieContainer;
    }

    // Give a longer timeout
    request.Timeout = 15 * 60 * 1000; // 15 minutes

    // Return the configured web request for further processing
    return request;
  }

  /// <summary>
  /// Checks if a connection was refused and throws an exception to that effect, if so.
  /// </summary>
  /// <param name="ex">The exception to query.</param>
  private static void CheckConnectionRefused(WebException ex)
  {
    // Check for actually refused connection; on .NET the socket error is wrapped in an
    // HttpRequestException
    if ((ex.InnerException?.InnerException ?? ex.InnerException) is System.Net.Sockets.SocketException innerException)
    {
      // Socket error 10061 is the Windows code for a refused connection, which SocketErrorCode
      // carries on every platform.
      if ((int)innerException.SocketErrorCode == 10061)
      {
        throw new UnableToConnectException(ex.Message, ex);
      }
    }

    // Do check for other errors, too
    if (ex.Status == WebExceptionStatus.ConnectFailure
        || ex.Status == WebExceptionStatus.NameResolutionFailure)
    {
      // Connection and name-resolution failures are also reported as "unable to connect", even
      // without a socket error code.
      throw new UnableToConnectException(ex.Message, ex);
    }
  }
}
