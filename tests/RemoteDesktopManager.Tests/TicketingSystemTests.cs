using Daldevel.RemoteDesktopManager.Business.TicketingSystems;

namespace RemoteDesktopManager.Tests;

public class TicketingSystemTests
{
    [Fact]
    public void ACaretInServiceNowSearchTextStaysInsideItsClause()
    {
        var serviceNow = new TicketingSystemServiceNow { ShortDescriptionContains = "disk^full" };

        var query = serviceNow.BuildQuery(new Dictionary<string, object>())["query"];

        Assert.Equal("active=true^short_descriptionLIKEdisk^^full", query);
    }
}
