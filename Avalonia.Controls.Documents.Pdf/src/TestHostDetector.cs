using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Decides whether a process name belongs to a known test host.
/// </summary>
internal class TestHostDetector
{
    /// <summary>
    /// Names are lowered once here and again at lookup, so "TestHost" and "TESTHOST.X64" both
    /// match.
    /// </summary>
    private static readonly HashSet<string> TestHostProcessNames = new(
        new[]
        {
            "testhost", "testhost.x86", "testhost.x64", "testhost.arm64",
            // Other test runners
            "vstest.console", "nunit-console", "nunit3-console", "ReSharperTestRunner",
        }.Select(x => x.ToLowerInvariant()));

    /// <summary>
    /// Returns <c>true</c> only for a process name allowlisted as a test host.
    /// Null or unrelated names return <c>false</c>.
    /// </summary>
    public static bool IsTestHost(string? name)
        => name is not null && TestHostProcessNames.Contains(name.ToLowerInvariant());
}
