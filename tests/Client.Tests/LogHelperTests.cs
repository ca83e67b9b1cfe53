namespace Client.Tests;

/// <summary>The client's logger, as its callers hand it the exceptions they catch.</summary>
public class LogHelperTests : IClassFixture<StartedProgram>
{
    /// <summary>An exception whose message holds braces (a JSON answer, a format pattern) is logged, not thrown back.</summary>
    [Fact]
    public void AnExceptionWhoseMessageHoldsBracesIsLoggedWithoutThrowing()
    {
        Assert.Null(Record.Exception(() => global::RemoteDesktopManager.LogHelper.LogException(new InvalidOperationException("{\"error\": \"denied\"}"))));
    }
}
