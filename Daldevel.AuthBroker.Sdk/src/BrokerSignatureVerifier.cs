using System.Collections.Concurrent;
using System.Diagnostics;

namespace Daldevel.AuthBroker.Sdk;

/// <summary>
/// Enforces broker publisher identity for a discovered broker executable. The expected team
/// identifier comes from <see cref="BrokerBuildIdentity.ExpectedTeamIdentifier"/>, falling back to
/// the host's own signature when that value is empty.
/// </summary>
public static class BrokerSignatureVerifier
{
    public const string BrokerBundleIdentifier = "com.daldevel.remotedesktopmanager.authbroker";

    private const int CodesignAttempts = 2;
    private const int CodesignTimeoutMilliseconds = 10_000;
    private const int TeamIdentifierLength = 10;

    /// <summary>
    /// The cache key includes size and last-write time, so replacing the file at the same path
    /// forces a fresh verification.
    /// </summary>
    private static readonly ConcurrentDictionary<(string Path, long Length, long LastWriteUtcTicks), bool>
        VerifiedPaths = new();

    /// <summary>
    /// While this flag is false, every pin check below is enforced.
    /// </summary>
    private static readonly bool SkipDevBuildPin = false;

    /// <summary>
    /// Only a non-null team identifier is cached, so a failed lookup is retried on the next call.
    /// </summary>
    private static volatile string? cachedExpectedTeamIdentifier;

    public static bool IsTrusted(string brokerExecutablePath)
    {
        // Signature pinning is only enforced on macOS.
        if (!OperatingSystem.IsMacOS() || string.IsNullOrEmpty(brokerExecutablePath))
        {
            // Off macOS, or for an empty path, the broker is trusted without any check.
            return true;
        }

        var key = BuildCacheKey(brokerExecutablePath);
        // A true verdict is cached per key until the file's size or timestamp changes; a false
        // verdict is dropped so the next call verifies again.
        var trusted = VerifiedPaths.GetOrAdd(key, static k => VerifyOnMacOS(k.Path));
        if (!trusted)
        {
            VerifiedPaths.TryRemove(key, out _);
        }

        return trusted;
    }

    private static (string Path, long Length, long LastWriteUtcTicks) BuildCacheKey(string brokerExecutablePath)
    {
        try
        {
            var info = new FileInfo(brokerExecutablePath);
            return (brokerExecutablePath, info.Length, info.LastWriteTimeUtc.Ticks);
        }
        catch
        {
            // A missing or inaccessible path makes codesign fail later; use a distinct key so a
            // legitimate file at the same path is verified on its next attempt.
            return (brokerExecutablePath, -1, -1);
        }
    }

    public static string BuildRequirement(string teamIdentifier)
    {
        // Example: team ABCDE12345 gives identifier "com.daldevel.remotedesktopmanager.authbroker"
        // and anchor apple generic and certificate leaf[subject.OU] = "ABCDE12345".
        return "identifier \"" + BrokerBundleIdentifier + "\" and anchor apple generic and " +
               "certificate leaf[subject.OU] = \"" + teamIdentifier + "\"";
    }

    public static string? TryGetAppBundlePath(string executablePath)
    {
        // Walks up the path and returns the nearest ancestor ending in .app. Example:
        // /A/B.app/Contents/MacOS/b returns /A/B.app.
        for (var current = executablePath; !string.IsNullOrEmpty(current); current = Path.GetDirectoryName(current))
        {
            if (current.EndsWith(".app", StringComparison.OrdinalIgnoreCase))
            {
                return current;
            }
        }

        return null;
    }

    private static bool VerifyOnMacOS(string brokerExecutablePath)
    {
        if (SkipDevBuildPin)
        {
            return true;
        }

        var bundlePath = TryGetAppBundlePath(brokerExecutablePath);
        if (bundlePath is null)
        {
            return false;
        }

        var expectedTeam = ExpectedTeamIdentifier();
        // Null means the expected team could not be determined, and verification then fails.
        if (expectedTeam is null)
        {
            return false;
        }

        // Empty means the host reported "not set", as opposed to null, which means the lookup
        // failed.
        if (expectedTeam.Length == 0)
        {
            // An unsigned local build has no team to pin against.
            return true;
        }

        return RunCodesignVerify(bundlePath, BuildRequirement(expectedTeam));
    }

    public static string? GetPinnedRequirement()
    {
        if (SkipDevBuildPin)
        {
            return null;
        }

        var expectedTeam = ExpectedTeamIdentifier();
        if (expectedTeam is null)
        {
            return null;
        }

        // With no team there is no requirement, so BrokerProcessValidator.Check returns Skipped.
        if (expectedTeam.Length == 0)
        {
            return null;
        }

        return BuildRequirement(expectedTeam);
    }

    private static string? ExpectedTeamIdentifier()
    {
        var cached = cachedExpectedTeamIdentifier;
        if (cached is not null)
        {
            return cached;
        }

        var expected = ResolveExpectedTeamIdentifier();
        if (expected is not null)
        {
            cachedExpectedTeamIdentifier = expected;
        }

        return expected;
    }

    private static string? ResolveExpectedTeamIdentifier()
    {
        var embedded = NormalizeTeamIdentifier(BrokerBuildIdentity.ExpectedTeamIdentifier);
        if (embedded is not null)
        {
            return embedded;
        }

        // Without an embedded identity, the current process's own signature is used as the identity.
        var signedPath = SelfPath();
        return TryGetTeamIdentifier(signedPath);
    }

    private static string? NormalizeTeamIdentifier(string? teamIdentifier)
    {
        // A team identifier must be exactly 10 characters, each an uppercase ASCII letter or a
        // digit; anything else falls back to the host signature.
        if (teamIdentifier is null || teamIdentifier.Length != TeamIdentifierLength)
        {
            return null;
        }

        foreach (var c in teamIdentifier)
        {
            if (!char.IsAsciiLetterUpper(c) && !char.IsAsciiDigit(c))
            {
                return null;
            }
        }

        return teamIdentifier;
    }

    private static string? SelfPath()
    {
        using var currentProcess = Process.GetCurrentProcess();
        return currentProcess.MainModule?.FileName;
    }

    private static string? TryGetTeamIdentifier(string? signedPath)
    {
        if (string.IsNullOrEmpty(signedPath))
        {
            return null;
        }

        for (var attempt = 0; attempt < CodesignAttempts; attempt++)
        {
            // codesign -d writes its details to stderr, which is the text RunCodesign returns.
            var (exitCode, output) = RunCodesign(["-d", "--verbose=2", signedPath]);
            // A nonzero exit code is retried once. A zero exit code without a TeamIdentifier line
            // returns null without retrying.
            if (exitCode == 0)
            {
                foreach (var line in output.Split('\n'))
                {
                    var trimmed = line.Trim();
                    if (trimmed.StartsWith("TeamIdentifier=", StringComparison.Ordinal))
                    {
                        var value = trimmed["TeamIdentifier=".Length..].Trim();
                        // "not set" is mapped to an empty string, meaning an unsigned host.
                        if (string.Equals(value, "not set", StringComparison.OrdinalIgnoreCase))
                        {
                            return string.Empty;
                        }

                        return value;
                    }
                }

                return null;
            }
        }

        return null;
    }

    public static string[] BuildVerifyArguments(string bundlePath, string requirement)
    {
        // -R= joins the requirement into a single argument. ArgumentList passes it unquoted, so
        // the embedded quotes reach codesign intact.
        return ["--verify", "--strict", "-R=" + requirement, bundlePath];
    }

    private static bool RunCodesignVerify(string bundlePath, string requirement)
    {
        var (exitCode, _) = RunCodesign(BuildVerifyArguments(bundlePath, requirement));
        return exitCode == 0;
    }

    private static (int ExitCode, string StandardError) RunCodesign(string[] arguments)
    {
        try
        {
            var startInfo = new ProcessStartInfo
            {
                FileName = "/usr/bin/codesign",
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true,
            };
            foreach (var argument in arguments)
            {
                startInfo.ArgumentList.Add(argument);
            }

            using var process = Process.Start(startInfo);
            if (process is null)
            {
                // -1 stands for start failure, timeout or exception, and callers treat it as
                // failure.
                return (-1, string.Empty);
            }

            // Drain both pipes concurrently before waiting so a chatty codesign invocation cannot
            // deadlock on full pipes or leave detached readers behind.
            var stdoutTask = process.StandardOutput.ReadToEndAsync();
            var stderrTask = process.StandardError.ReadToEndAsync();
            // Waits at most 10 seconds; on timeout the process tree is killed and the result is
            // failure.
            if (!process.WaitForExit(CodesignTimeoutMilliseconds))
            {
                try
                {
                    process.Kill(entireProcessTree: true);
                }
                catch
                {
                    // The process may have exited between the timeout and the kill attempt.
                }

                return (-1, string.Empty);
            }

            // stdout is drained only so its pipe cannot fill; its content is discarded.
            stdoutTask.GetAwaiter().GetResult();
            var stderr = stderrTask.GetAwaiter().GetResult();
            return (process.ExitCode, stderr);
        }
        catch
        {
            return (-1, string.Empty);
        }
    }
}
