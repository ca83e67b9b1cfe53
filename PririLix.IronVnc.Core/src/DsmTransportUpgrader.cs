/*
 * Upgrades the connection only for the DsmPlugin security type. Each call loads the plugin from
 * the configured path, configures it with the password, wraps the inner stream in a DsmStream, and
 * authenticates over that wrapped stream before returning it.
 */
using System.Runtime.Versioning;

namespace PririLix.IronVnc.Core;

[UnsupportedOSPlatform("browser")]
public sealed class DsmTransportUpgrader : IVncTransportUpgrader
{
    private readonly string _pluginPath;
    private readonly string? _password;

    public DsmTransportUpgrader(string pluginPath, string? password)
    {
        // The password may stay null and is passed unchanged to Configure and AuthenticateAsync.
        _pluginPath = pluginPath ?? throw new ArgumentNullException(nameof(pluginPath));
        _password = password;
    }

    public bool CanUpgrade(VncSecurityType securityType)
    {
        return securityType == VncSecurityType.DsmPlugin;
    }

    public async Task<Stream> UpgradeAsync(Stream inner, VncTransportUpgradeContext context, CancellationToken cancellationToken)
    {
        var plugin = Dsm.DsmPlugin.Load(_pluginPath);
        Dsm.DsmStream? stream = null;
        try
        {
            plugin.Configure(_password);
            stream = new Dsm.DsmStream(inner, plugin);
            await Dsm.DsmAuthenticator.AuthenticateAsync(stream, plugin, _password, cancellationToken).ConfigureAwait(false);
            return stream;
        }
        catch
        {
            // If the DsmStream was built, that stream is disposed; otherwise only the plugin is,
            // which covers failures in Configure or the stream constructor.
            if (stream is not null)
                stream.Dispose();
            else
                plugin.Dispose();

            throw;
        }
    }
}
