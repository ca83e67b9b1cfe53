using Amazon.EC2.Model;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Aws;
using Daldevel.RemoteDesktopManager.Managers;

namespace RemoteDesktopManager.Tests;

public class AwsAndLansweeperFaultTests
{
    [Fact]
    public void AnAllTrafficRuleFromAnotherGroupShowsAllPortsAndTheGroupId()
    {
        var rule = new AwsIpPermission(new IpPermission { IpProtocol = "-1", UserIdGroupPairs = [new UserIdGroupPair { GroupId = "sg-0123" }] });

        Assert.Equal(Daldevel.RemoteDesktopManager.Properties.UIResources.lblAll, rule.Ports);
        Assert.Equal("sg-0123", rule.UserIdGroupPairs);
    }

    [Fact]
    public void ALansweeperQueryWithMoreThanAHundredConditionsIsStillSplit()
    {
        var query = new LansweeperAssetQueryParameters
        {
            Conditions = Enumerable.Range(0, 101).Select(i => new LansweeperAssetQueryCondition { Value = i.ToString() }).ToArray(),
            Types = ["Windows", "Linux"],
        };

        var parts = query.SplitParameters();

        Assert.Equal(["Windows", "Linux"], parts.SelectMany(p => p.Types));
        Assert.All(parts, p => Assert.Equal(101, p.Conditions.Length));
    }
}
