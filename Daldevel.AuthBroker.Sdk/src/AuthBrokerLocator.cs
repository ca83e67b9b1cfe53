using System.Reflection;

namespace Daldevel.AuthBroker.Sdk;

/// <summary>
/// Finds the broker executable next to the SDK or the host app, accepting only files inside the
/// host's .app bundle.
/// </summary>
public static class AuthBrokerLocator
{
    /// <summary>
    /// Name of the environment variable that names a broker executable path.
    /// </summary>
    public const string EnvironmentVariable = "DALDEVEL_AUTH_BROKER_PATH";

    private const string BrokerAppBundleName = "Daldevel.AuthBroker.app";
    private const string BrokerDllName = "Daldevel.AuthBroker.dll";
    private const string BrokerNativeName = "Daldevel.AuthBroker";

    private static readonly string BrokerAppLauncherRelative =
        Path.Combine("Contents", "MacOS", BrokerNativeName);

    /// <summary>
    /// Probed broker path, cached for the process lifetime.
    /// </summary>
    private static readonly Lazy<string?> CachedBrokerPath = new(ProbeBrokerPath);

    public static string? FindBrokerPath()
    {
        // The override names the broker outright, ahead of the probe; AuthBrokerClient still checks
        // its signature on macOS.
        var overridePath = Environment.GetEnvironmentVariable(EnvironmentVariable);
        if (!string.IsNullOrEmpty(overridePath) && File.Exists(overridePath))
        {
            return overridePath;
        }

        return CachedBrokerPath.Value;
    }

    /// <summary>
    /// Probe order: candidates adjacent to the SDK assembly, then candidates adjacent to
    /// the host executable (<see cref="AppContext.BaseDirectory"/>).
    ///
    /// App-bundle shapes are checked before flat native/DLL shapes.
    /// </summary>
    private static string? ProbeBrokerPath()
    {
        // Assembly.Location is empty for single-file apps, so the SDK directory is skipped and
        // only the host base directory is probed.
        var sdkDirectory = Path.GetDirectoryName(typeof(AuthBrokerLocator).Assembly.Location);
        if (!string.IsNullOrEmpty(sdkDirectory))
        {
            foreach (var candidate in EnumerateAdjacentCandidates(sdkDirectory))
            {
                if (IsAcceptedCandidate(candidate))
                {
                    return candidate;
                }
            }
        }

        foreach (var candidate in EnumerateAdjacentCandidates(AppContext.BaseDirectory))
        {
            if (IsAcceptedCandidate(candidate))
            {
                return candidate;
            }
        }

        return null;
    }

    private static IEnumerable<string> EnumerateAdjacentCandidates(string directory)
    {
        // Bundle launcher candidates come first, then flat native and DLL candidates; the first
        // existing file that passes the bundle check wins.
        yield return Path.Combine(directory, BrokerAppBundleName, BrokerAppLauncherRelative);
        yield return Path.Combine(directory, "Resources", BrokerAppBundleName, BrokerAppLauncherRelative);
        yield return Path.Combine(
            directory,
            "..",
            "Resources",
            BrokerAppBundleName,
            BrokerAppLauncherRelative);
        yield return Path.Combine(
            directory,
            "AuthBroker",
            BrokerAppBundleName,
            BrokerAppLauncherRelative);

        yield return Path.Combine(directory, BrokerNativeName);
        yield return Path.Combine(directory, BrokerDllName);
        yield return Path.Combine(directory, "AuthBroker", BrokerDllName);
        yield return Path.Combine(directory, "AuthBroker", BrokerNativeName);
    }

    /// <summary>
    /// Accepts only candidates inside the host's enclosing <c>.app</c> bundle; when there
    /// is no such bundle, every candidate is rejected.
    /// </summary>
    private static bool IsInsideHostBundle(string candidate)
    {
        var hostBundle = TryGetHostBundlePath();
        if (string.IsNullOrEmpty(hostBundle))
        {
            return false;
        }

        try
        {
            var fullCandidate = Path.GetFullPath(candidate);
            var normalizedBundle = Path.GetFullPath(hostBundle).TrimEnd(Path.DirectorySeparatorChar);
            // A trailing separator is added so a sibling such as "Host.app2/..." does not pass as
            // inside "Host.app".
            var boundaryPrefix = normalizedBundle + Path.DirectorySeparatorChar;
            return fullCandidate.StartsWith(boundaryPrefix, StringComparison.Ordinal);
        }
        catch (Exception ex) when (ex is ArgumentException or NotSupportedException or PathTooLongException)
        {
            return false;
        }
    }

    private static bool IsAcceptedCandidate(string candidate)
    {
        // Both conditions are required, so outside any .app bundle no candidate is accepted and
        // FindBrokerPath returns null.
        return File.Exists(candidate) && IsInsideHostBundle(candidate);
    }

    /// <summary>
    /// Walks up from the SDK assembly directory (or <see cref="AppContext.BaseDirectory"/>)
    /// to the nearest enclosing <c>.app</c> directory; null when there is none.
    /// </summary>
    private static string? TryGetHostBundlePath()
    {
        var candidate = Path.GetDirectoryName(typeof(AuthBrokerLocator).Assembly.Location)
                        ?? AppContext.BaseDirectory;
        // Stops at the filesystem root, where GetDirectoryName returns null.
        while (!string.IsNullOrEmpty(candidate))
        {
            if (candidate.EndsWith(".app", StringComparison.OrdinalIgnoreCase))
            {
                return candidate;
            }

            candidate = Path.GetDirectoryName(candidate);
        }

        return null;
    }
}
