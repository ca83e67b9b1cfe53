/*
 * Tells whether a process name belongs to a known test runner, case-insensitively; a null name
 * gives false.
 */
using System.Collections.Generic;
using System.Linq;

internal class TestHostDetector
{
    public static bool IsTestHost(string name)
    {
        return name is not null &&
               KnownAppNames.Contains(name.ToLowerInvariant());
    }

    /// <summary>
    /// Entries are lowercased here to match the lowercased lookup name.
    /// </summary>
    private static readonly HashSet<string> KnownAppNames = new(
    new[]
    {
        "testhost",
        "vstest.console",
        "nunit-console",
        "nunit3-console",
        "ReSharperTestRunner"
    }.Select(x => x.ToLowerInvariant()));
}
