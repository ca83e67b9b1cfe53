using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace RemoteDesktopManager.Tests;

public class AdvancedSearchManagerTests
{
    [Fact]
    public void TwoGroupsOfDifferentLengthAreBothEvaluated()
    {
        var parameters = new SearchItemParameters
        {
            Data =
            [
                new SearchItemData { SearchItemType = SearchItemType.Name, Value = "web" },
                new SearchItemData { SearchItemType = SearchItemType.Name, Value = "db" },
            ],
        };
        var condition = "(2|2|1)&(1|2)";

        Assert.True(AdvancedSearchManager.Execute(condition, parameters, new Connection { Name = "web01" }, condition.Select(c => c.ToString()).ToList()));
    }

    [Fact]
    public void AnIncompleteRegularExpressionMatchesNothing()
    {
        var data = new SearchItemData { SearchItemType = SearchItemType.Name, ExpressionOption = SearchItemText.RegularExpression, Value = "web[" };

        Assert.False(new SearchNameDescriptor().IsIncluded(data, new Connection { Name = "web01" }));
    }

    [Fact]
    public void AnExactSearchIgnoringCaseFindsANameThatDiffersOnlyInCase()
    {
        var data = new SearchItemData { SearchItemType = SearchItemType.Name, ExpressionOption = SearchItemText.Exact, CaseSensitive = false, Value = "WEB01" };

        Assert.True(new SearchNameDescriptor().IsIncluded(data, new Connection { Name = "web01" }));
    }
}
