/*
 * Keeps a static registry of proxy settings keyed by generated GUID strings, and reference-counts
 * the registration of RDMUrlProtocol with NSUrlProtocol. Every instance increments the count when
 * constructed, and the first one registers the protocol class. Dispose decrements the count, and
 * the last one unregisters it. TryRegisterProxy parses a proxy URL into a registrar and stores it.
 * TryGetProxy lazily builds the CFNetwork proxy dictionary for that entry, and TryGetId maps such
 * a dictionary back to its ID.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Client;
using CoreFoundation;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager;

public class RDMUrlProtocolRegistrar : IDisposable
{
    internal enum ProxyType
    {
        Http, Https, Socks
    }

    /// <summary>
    /// The number of live instances, shared across all registrars and changed only with
    /// Interlocked.
    /// </summary>
    private static int refCount;
    private static readonly Dictionary<string, RDMUrlProtocolRegistrar> register = new Dictionary<string, RDMUrlProtocolRegistrar>();

    internal string Host { get; set; }
    internal int Port { get; set; }

    private NSDictionary? ConnectionProxyDictionary { get; set; }
    private ProxyType Type { get; set; }

    private RDMUrlProtocolRegistrar()
    {
        // Only the transition from zero to one installs the protocol handler. Later instances just
        // raise the count.
        if (Interlocked.Increment(ref refCount) is not 1)
        {
            return;
        }
        
        LogManager.LogDebug("Installing RDMUrlProtocol handler");
        NSUrlProtocol.RegisterClass(new ObjCRuntime.Class(typeof(RDMUrlProtocol)));
    }

    public static bool TryGet(string proxyId, [MaybeNullWhen(false)] out RDMUrlProtocolRegistrar registrar)
    {
        return register.TryGetValue(proxyId, out registrar);
    }

    public static bool TryGetId(NSDictionary connectionProxyDictionary, [MaybeNullWhen(false)] out string proxyId)
    {
        // A linear scan by dictionary equality. When nothing matches, the default pair has a null
        // key, so the method returns false. Only entries whose dictionary was already built by
        // TryGetProxy can match.
        var found = register.FirstOrDefault(x => x.Value.ConnectionProxyDictionary?.Equals(connectionProxyDictionary) is true);
        proxyId = found.Key;
        return proxyId is not null;
    }

    public static bool TryGetProxy(string proxyId, [MaybeNullWhen(false)] out NSDictionary connectionProxyDictionary)
    {
        if (!register.TryGetValue(proxyId, out var registrar))
        {
            connectionProxyDictionary = null;
            return false;
        }
        // Built once and cached. The keys are chosen by Type, so an Http registrar with Host h and
        // Port 8080 yields HTTPEnable=true, HTTPPort=8080 and HTTPProxy=h.
        if (registrar.ConnectionProxyDictionary is null)
        {
            registrar.ConnectionProxyDictionary = NSDictionary.FromObjectsAndKeys(
                [
                    new NSNumber(true),
                    new NSNumber(registrar.Port),
                    new NSString(registrar.Host)
                ],
                [
                    registrar.GetProxyEnableKey(),
                    registrar.GetProxyPortKey(),
                    registrar.GetProxyKey()
                ]);
        }
        connectionProxyDictionary = registrar.ConnectionProxyDictionary;
        return true;
    }

    public static bool TryRegisterProxy(string proxyUrl, out string proxyId)
    {
        proxyId = string.Empty;
        
        // The constructor has already raised the reference count, so every failure path below must
        // call Dispose to keep the count balanced.
        var registrar = new RDMUrlProtocolRegistrar();
        if (!TryParseProxy(proxyUrl, out var host, out var port, out var type))
        {
            registrar.Dispose();
            return false;
        }
        registrar.Host = host;
        registrar.Port = port;
        registrar.Type = type;
        proxyId = Guid.NewGuid().ToString();
        // The key is a fresh GUID. If the add still fails, the registrar is disposed and false is
        // returned.
        var added = register.TryAdd(proxyId, registrar);
        if (!added)
        {
            registrar.Dispose();
        }

        return added;
    }

    public static bool TryUnregisterProxy(string proxyId)
    {
        if (!register.TryGetValue(proxyId, out var registrar))
        {
            return false;
        }

        // The entry is removed before disposing, so the registry never holds a disposed registrar.
        register.Remove(proxyId);
        registrar.Dispose();
        return true;
    }

    public void Dispose()
    {
        // Releases the cached proxy dictionary before decrementing. The protocol class is
        // unregistered only when the count reaches zero.
        ConnectionProxyDictionary?.Dispose();
        if (Interlocked.Decrement(ref refCount) is not 0)
        {
            return;
        }

        NSUrlProtocol.UnregisterClass(new ObjCRuntime.Class(typeof(RDMUrlProtocol)));
        LogManager.LogDebug("Uninstalled RDMUrlProtocol handler");
    }

    internal static bool TryParseProxy(string proxyUrl, out string host, out int port, out ProxyType type)
    {
        host = string.Empty;
        port = 0;
        type = ProxyType.Socks;
        if (string.IsNullOrEmpty(proxyUrl))
        {
            return false;
        }
        
        // An absolute URI with a host wins. Its scheme selects the type, and any scheme other than
        // http or https counts as Socks. Uri.Port gives the explicit port, or the scheme's default
        // when none is written.
        if (Uri.TryCreate(proxyUrl, UriKind.Absolute, out var uri) && !string.IsNullOrEmpty(uri.Host))
        {
            host = uri.Host;
            port = uri.Port;
            type = uri.Scheme switch
            {
                "http" => ProxyType.Http,
                "https" => ProxyType.Https,
                _ => ProxyType.Socks
            };
            return true;
        }
                
        // Fallback for the "host:port" form. Such a string parses as a URI with scheme "host" and
        // no host, so it reaches this point. For example, "h:1080" gives host h and port 1080, and
        // the type stays Socks. Any other number of colons fails.
        var split = proxyUrl.Split(":");
        if (split.Length != 2)
        {
            return false;
        }

        host = split[0];
        return int.TryParse(split[1], out port);
    }

    /// <summary>
    /// These three key selectors share the same Type mapping, so the enable, host and port entries
    /// always belong to one proxy kind.
    /// </summary>
    private NSString GetProxyEnableKey() => Type switch
    {
        ProxyType.Http => CFNetworkConstants.kCFNetworkProxiesHTTPEnable,
        ProxyType.Https => CFNetworkConstants.kCFNetworkProxiesHTTPSEnable,
        _ => CFNetworkConstants.kCFNetworkProxiesSOCKSEnable
    };

    private NSString GetProxyKey() => Type switch
    {
        ProxyType.Http => CFNetworkConstants.kCFNetworkProxiesHTTPProxy,
        ProxyType.Https => CFNetworkConstants.kCFNetworkProxiesHTTPSProxy,
        _ => CFNetworkConstants.kCFNetworkProxiesSOCKSProxy
    };

    private NSString GetProxyPortKey() => Type switch
    {
        ProxyType.Http => CFNetworkConstants.kCFNetworkProxiesHTTPPort,
        ProxyType.Https => CFNetworkConstants.kCFNetworkProxiesHTTPSPort,
        _ => CFNetworkConstants.kCFNetworkProxiesSOCKSPort
    };
}
