using Xunit.Sdk;
using Xunit.v3;

[assembly: TestCollectionOrderer(typeof(Client.Tests.StartedProgramFirst))]

namespace Client.Tests;

/// <summary>
/// The test classes that run in the started program (IClassFixture&lt;StartedProgram&gt;) run before the others, which
/// register their own services and data sources in the same process; among them StartTests runs first, as it finds the
/// local data source as the start leaves it (the others add entries to it). Otherwise xunit's random order is kept.
/// </summary>
public sealed class StartedProgramFirst : ITestCollectionOrderer
{
    static readonly string[] startedClasses = typeof(StartedProgramFirst).Assembly.GetTypes()
        .Where(t => typeof(IClassFixture<StartedProgram>).IsAssignableFrom(t)).OrderBy(t => t != typeof(StartTests))
        .Select(t => " " + t.FullName + " ").ToArray();

    public IReadOnlyCollection<TTestCollection> OrderTestCollections<TTestCollection>(IReadOnlyCollection<TTestCollection> testCollections)
        where TTestCollection : notnull, ITestCollection =>
        DefaultTestCollectionOrderer.Instance.OrderTestCollections(testCollections)
            .OrderBy(c => Array.FindIndex(startedClasses, t => c.TestCollectionDisplayName.Contains(t)) is var i && i < 0 ? 2 : Math.Min(i, 1)).ToArray();
}
